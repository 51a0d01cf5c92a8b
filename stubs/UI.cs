// Stand-in for the Unity engine (UI and events): UnityEvent, Text, Image, Button and Slider that keep their values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.black;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        [NonSerialized] readonly ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return clicked; } }
    }

    public class Slider : Behaviour
    {
        public class SliderEvent : Events.UnityEvent<float>
        {
        }

        [NonSerialized] readonly SliderEvent changed = new SliderEvent();
        float current;

        public SliderEvent onValueChanged { get { return changed; } }

        public float value
        {
            get { return current; }
            set
            {
                // Any value is stored as given, with no minValue/maxValue clamping or whole-number
                // rounding as Unity's Slider applies.
                if (current == value)
                    return;
                current = value;
                changed.Invoke(value);
            }
        }
    }
}
