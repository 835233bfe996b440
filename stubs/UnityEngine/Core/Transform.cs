// Stand-in for the Unity engine's Transform and RectTransform (hierarchy and real world/local math), for running the game's code outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        [NonSerialized] private Transform m_parent;
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            // Unity also logs a warning when this setter is used on a RectTransform, suggesting
            // SetParent instead; the stub sets it without one.
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { if (Valid("localPosition", value.x, value.y, value.z)) m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { if (Valid("localRotation", value.x, value.y, value.z, value.w)) m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { if (Valid("position", value.x, value.y, value.z)) m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { if (Valid("rotation", value.x, value.y, value.z, value.w)) m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // As in Unity, a position or rotation that is not a finite number is refused with an error and the old one kept.
        private bool Valid(string property, float x, float y, float z, float w = 0f)
        {
            if (float.IsFinite(x) && float.IsFinite(y) && float.IsFinite(z) && float.IsFinite(w))
                return true;
            Debug.LogError($"transform.{property} assign attempt for '{name}' is not valid. Input is {{ {x}, {y}, {z}, {w} }}.");
            return false;
        }

        public Vector3 lossyScale
        {
            // The product of the local scales alone, whatever the rotations, while Unity derives
            // it from the world matrix, so the two differ under a rotated parent with a
            // non-uniform scale.
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return localToWorldMatrix.MultiplyPoint3x4(point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return worldToLocalMatrix.MultiplyPoint3x4(point);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            Translate(new Vector3(x, y, z), relativeTo);
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = m_localRotation * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion delta = Quaternion.AngleAxis(angle, axis);
            position = point + delta * (position - point);
            rotation = delta * rotation;
        }

        public void RotateAround(Vector3 axis, float angle)
        {
            rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            LookAt(target.position, worldUp);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // Unity refuses, with an error, a new parent that is this transform or one of its
            // descendants; no such check is made here.
            if (parent == m_parent)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Detach();
            AttachTo(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            gameObject.UpdateActiveInHierarchy();
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        internal void Detach()
        {
            if (m_parent != null)
            {
                // By reference: a destroyed transform equals any other destroyed one, as Unity's == reads them.
                m_parent.m_children.RemoveAll(child => ReferenceEquals(child, this));
                m_parent = null;
            }
        }

        internal void AttachTo(Transform parent)
        {
            m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(this);
            }
        }

        internal void CopyTo(Transform target)
        {
            target.m_localPosition = m_localPosition;
            target.m_localRotation = m_localRotation;
            target.m_localScale = m_localScale;
            if (this is RectTransform source && target is RectTransform rect)
            {
                rect.sizeDelta = source.sizeDelta;
                rect.anchoredPosition = source.anchoredPosition;
                rect.pivot = source.pivot;
            }
        }

        // AddComponent<RectTransform>() on a GameObject swaps its Transform for a RectTransform.
        internal Transform ReplaceWith(Type type)
        {
            if (GetType() == type || type == typeof(Transform))
            {
                return this;
            }
            var replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.m_gameObject = m_gameObject;
            CopyTo(replacement);
            replacement.m_parent = m_parent;
            if (m_parent != null)
            {
                m_parent.m_children[m_parent.m_children.IndexOf(this)] = replacement;
            }
            foreach (Transform child in m_children)
            {
                child.m_parent = replacement;
                replacement.m_children.Add(child);
            }
            m_gameObject.m_components[0] = replacement;
            m_destroyed = true;
            return replacement;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return m_children[index];
        }

        // Finds a child by name, or by a path of names separated by '/'; inactive children included.
        public Transform Find(string path)
        {
            Transform current = this;
            // As in Unity, an empty path names the transform itself.
            foreach (string part in path.Length == 0 ? new string[0] : path.Split('/'))
            {
                current = current.m_children.Find(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        /// <summary>
        /// A root transform gives 0 here, and SetSiblingIndex leaves roots where they are, while
        /// Unity gives and changes a root's place among its scene's root objects.
        /// </summary>
        public int GetSiblingIndex()
        {
            return m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_parent != null)
            {
                List<Transform> siblings = m_parent.m_children;
                siblings.Remove(this);
                siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            // The children are copied first, so reparenting them inside a foreach neither skips
            // nor repeats any here, while Unity's enumerator walks the live children by index.
            return m_children.ToArray().GetEnumerator();
        }

        internal override void DestroyNow()
        {
            if (m_gameObject != null && !m_gameObject.m_destroying)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            m_destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// There are no anchors here: anchoredPosition is just the local x and y, as in Unity only
        /// when both anchors sit at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        // Without anchors that stretch, the corners sit at the rect's edges around the anchored position.
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
