// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour and coroutines with their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal readonly int id = ++Engine.counter;
        internal bool awoken, deferredAwake;

        /// <summary>
        /// There is no destroyed check: Unity throws MissingReferenceException when a destroyed
        /// component's gameObject or transform is read, while this stub still returns the owner.
        /// </summary>
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { owner.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;
        internal bool live;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value)
                    return;
                enabledSelf = value;
                Engine.Refresh(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new ArgumentNullException("routine");
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return new Coroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.routine == routine)
                    co.Stop();
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in routines.ToArray())
                co.Stop();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    // Runs to its first yield at once; Engine.Frame resumes it after Update once its wait is over.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        Coroutine waitingFor, waiter;
        int frame;
        double until;
        bool realtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            owner.routines.Add(this);
            Engine.coroutines.Add(this);
            Step();
        }

        internal bool Ready()
        {
            if (waitingFor != null)
                return waitingFor.done;
            if (Time.frameCount <= frame)
                return false;
            return until <= (realtime ? Time.unscaledTimeD : Time.timeD) + 1e-6;
        }

        internal void Step()
        {
            waitingFor = null;
            while (true)
            {
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (done)
                    return;
                if (!more)
                {
                    Finish();
                    return;
                }
                object current = routine.Current;
                if (current is IEnumerator nested)
                    current = new Coroutine(owner, nested);
                if (current is Coroutine child)
                {
                    if (child.done)
                        continue;
                    waitingFor = child;
                    child.waiter = this;
                    return;
                }
                frame = Time.frameCount;
                realtime = current is WaitForSecondsRealtime;
                until = current is WaitForSeconds ws ? Time.timeD + ws.seconds
                    : current is WaitForSecondsRealtime wr ? Time.unscaledTimeD + wr.seconds : 0;
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.routines.Remove(this);
        }

        void Finish()
        {
            Stop();
            if (waiter != null && !waiter.done && waiter.waitingFor == this)
                waiter.Step();
        }
    }
}
