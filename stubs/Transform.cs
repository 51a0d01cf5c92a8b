// Stand-in for the Unity engine (UnityEngine): Transform hierarchy with local/world pose, and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentField;
        // The euler angles last assigned, valid while localRotation is still the rotation they produced.
        Vector3 eulerHint;
        Quaternion eulerHintRot;
        bool hasEulerHint;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return hasEulerHint && localRotation.Same(eulerHintRot) ? eulerHint : localRotation.eulerAngles; }
            set
            {
                localRotation = Quaternion.Euler(value);
                eulerHint = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
                eulerHintRot = localRotation;
                hasEulerHint = true;
            }
        }

        static float Wrap(float a)
        {
            a %= 360;
            return a < 0 ? a + 360 : a;
        }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return parentField == null ? localEulerAngles : rotation.eulerAngles; }
            set
            {
                if (parentField == null)
                    localEulerAngles = value;
                else
                    rotation = Quaternion.Euler(value);
            }
        }

        public Vector3 lossyScale { get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentField != null)
                    t = t.parentField;
                return t;
            }
        }

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            if (!SetParentCore(p, worldPositionStays))
                return;
            if (was != gameObject.activeInHierarchy)
                Engine.Propagate(gameObject, !was);
        }

        internal bool SetParentCore(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; t != null; t = t.parentField)
            {
                if (t == this)
                {
                    Debug.LogError("Can't make a transform a child of itself or of its children.");
                    return false;
                }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentField != null)
                parentField.children.Remove(this);
            parentField = p;
            if (p != null)
                p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            return true;
        }

        internal void CopyLocal(Transform source)
        {
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
            eulerHint = source.eulerHint;
            eulerHintRot = source.eulerHintRot;
            hasEulerHint = source.hasEulerHint;
            if (this is RectTransform rect)
                rect.anchoredPosition = ((RectTransform)source).anchoredPosition;
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        // A direct child by name, or a path of names separated by '/'.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (child.name == part && !child.destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentField == null ? p : parentField.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentField != null)
                point = parentField.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
    }

    /// <summary>
    /// Only anchoredPosition is kept; there are no anchors, pivot or size, and it never feeds into
    /// position, unlike Unity's RectTransform, whose anchored position places the rect relative to
    /// its parent's anchors.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}
