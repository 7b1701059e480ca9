/*
 * Stand-in for UnityEngine.Transform and RectTransform: the parent/child hierarchy with sibling
 * order, local position, rotation and scale, and world values worked out through the parents.
 * RectTransform keeps its anchors, pivot and size; its anchored position is the local x and y.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        [SerializeField] internal Vector3 m_localPosition = Vector3.zero;
        [SerializeField] internal Quaternion m_localRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_localScale = Vector3.one;

        internal Transform()
        {
        }

        internal static void Replace(GameObject go, Transform replacement)
        {
            Transform old = go.m_transform;
            replacement.m_gameObject = go;
            replacement.m_parent = old.m_parent;
            replacement.m_localPosition = old.m_localPosition;
            replacement.m_localRotation = old.m_localRotation;
            replacement.m_localScale = old.m_localScale;
            replacement.m_children.AddRange(old.m_children);
            foreach (Transform child in old.m_children)
                child.m_parent = replacement;
            if (old.m_parent != null)
                old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = replacement;
            go.m_components[go.m_components.IndexOf(old)] = replacement;
            go.m_transform = replacement;
            old.m_destroyed = true;
        }

        // ---- Hierarchy ----

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                    t = t.m_parent;
                return t;
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent)
                return;
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            Vector3 scale = lossyScale;
            bool before = gameObject.activeInHierarchy;

            if (m_parent != null)
                m_parent.m_children.Remove(this);
            else
                Engine.RemoveRoot(gameObject);
            m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(this);
                if (parent.gameObject.m_isAsset && !gameObject.m_isAsset)
                    Engine.MarkAsset(gameObject);
            }
            else
            {
                Engine.AddRoot(gameObject);
            }

            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                m_localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
            Engine.HierarchyActivationChanged(gameObject, before);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count)
                throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.m_children.FirstOrDefault(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        private List<Transform> Siblings
        {
            get { return m_parent != null ? m_parent.m_children : null; }
        }

        public int GetSiblingIndex()
        {
            return m_parent != null ? m_parent.m_children.IndexOf(this) : Engine.RootIndex(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
            {
                Engine.SetRootIndex(gameObject, index);
                return;
            }
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>
        /// Iterates a copy of the child list, so children added, removed or reordered during the
        /// loop don't change what is visited. Unity's enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_children.ToList().GetEnumerator();
        }

        // ---- Space ----

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return m_anchorMin; }
            set { m_anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_anchorMax; }
            set { m_anchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_pivot; }
            set { m_pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        /// <summary>
        /// Unity measures anchoredPosition from the anchor reference point inside the parent rect.
        /// So Unity's value equals the local x and y only when that point lies at the parent's
        /// pivot; this stub always uses the local x and y.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_localPosition.x, m_localPosition.y); }
            set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
        }

        /// <summary>
        /// The size here is sizeDelta alone. In Unity, sizeDelta is added to the span between the
        /// anchors within the parent's rect, so the two agree only when anchorMin equals anchorMax.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
            set
            {
                Vector2 offsetMax = this.offsetMax;
                m_sizeDelta = offsetMax - value;
                anchoredPosition = value + Vector2.Scale(m_sizeDelta, m_pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
            set
            {
                Vector2 offsetMin = this.offsetMin;
                m_sizeDelta = value - offsetMin;
                anchoredPosition = offsetMin + Vector2.Scale(m_sizeDelta, m_pivot);
            }
        }
    }
}
