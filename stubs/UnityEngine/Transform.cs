// Stand-in for Unity: the transform hierarchy. World position = parent position + parent scale * local; no rotation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 lossyScale
        {
            get { return parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get { return parentT == null ? m_LocalPosition : parentT.position + Vector3.Scale(parentT.lossyScale, m_LocalPosition); }
            set { m_LocalPosition = parentT == null ? value : Divide(value - parentT.position, parentT.lossyScale); }
        }

        public Transform parent
        {
            get { return parentT; }
        }

        public Transform root
        {
            get { return parentT == null ? this : parentT.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            if (newParent != parentT)
            {
                if (parentT != null)
                    parentT.children.Remove(this);
                parentT = newParent;
                if (newParent != null)
                    newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                m_LocalScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
            Host.Sync(gameObject);
        }

        /// <summary>A direct child by name.</summary>
        public Transform Find(string childName)
        {
            // Unity's Find also follows a slash-separated path down to a deeper descendant, while
            // this stub only compares the names of direct children and does not walk a path such
            // as a/b.
            return children.Find(c => c.name == childName);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(parentT == null ? 0 : parentT.children.Count - 1);
        }

        public void SetSiblingIndex(int index)
        {
            // On a root transform the order is left unchanged in this stub, while Unity reorders
            // root objects among the scene's roots.
            if (parentT == null)
                return;
            parentT.children.Remove(this);
            parentT.children.Insert(index, this);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    /// <summary>Every game object's transform. anchoredPosition is the local x/y.</summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta;

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }
    }
}
