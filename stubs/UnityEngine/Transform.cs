// Stand-in for UnityEngine's Transform: position, rotation and scale, local and world, with parenting.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        private Transform m_Parent;

        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get
            {
                ThrowIfDestroyed();
                return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            if (m_Parent != null)
            {
                return m_Parent.children.IndexOf(this);
            }
            GameObject[] roots = gameObject.scene.GetRootGameObjects();
            return System.Array.IndexOf(roots, gameObject);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
            {
                return;
            }
            for (Transform above = parent; above != null; above = above.m_Parent)
            {
                if (above == this)
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of its own children.");
                    return;
                }
            }

            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale;
            GameObject oldRoot = gameObject.Root;
            bool wasPrefab = oldRoot.isPrefabRoot;

            if (m_Parent != null)
            {
                m_Parent.children.Remove(this);
            }
            m_Parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                // Becoming a root, it stays where its old root was: in that scene, or in the prefab.
                gameObject.sceneData = wasPrefab ? null : oldRoot.sceneData;
                gameObject.isPrefabRoot = wasPrefab;
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.LossyScale;
                // Keeping world scale uses the same axis-by-axis rule as LossyScale, so rotated
                // parents with unequal scales are not accounted for as they are in Unity.
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }

            bool isPrefab = gameObject.IsPrefabPart;
            if (isPrefab != wasPrefab)
            {
                Lifecycle.SetRegistered(gameObject, !isPrefab);
            }
            Lifecycle.Refresh(gameObject);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 scaled = new Vector3(position.x * m_LocalScale.x, position.y * m_LocalScale.y, position.z * m_LocalScale.z);
            Vector3 inParent = m_LocalPosition + m_LocalRotation * scaled;
            return m_Parent == null ? inParent : m_Parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 inParent = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            Vector3 unrotated = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
            return new Vector3(Divide(unrotated.x, m_LocalScale.x), Divide(unrotated.y, m_LocalScale.y), Divide(unrotated.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            return InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero);
        }

        public void LookAt(Transform target)
        {
            if (target != null)
            {
                LookAt(target.position);
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-10f)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }

        /// <summary>
        /// Walks a copy of the child list, so children reparented or removed during a foreach are
        /// not skipped, unlike Unity, whose enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        /// <summary>The product of the scales from the root down to this one.</summary>
        internal Vector3 LossyScale
        {
            get
            {
                // Multiplies the scales axis by axis and ignores rotation, so under a rotated
                // parent with unequal axis scales this differs from Unity's lossyScale, which
                // comes from the full transform matrix.
                Vector3 scale = m_LocalScale;
                for (Transform above = m_Parent; above != null; above = above.m_Parent)
                {
                    scale = new Vector3(scale.x * above.m_LocalScale.x, scale.y * above.m_LocalScale.y, scale.z * above.m_LocalScale.z);
                }
                return scale;
            }
        }

        /// <summary>Puts this transform in the place of another on the same object (a RectTransform replacing a Transform).</summary>
        internal void TakeOver(Transform old)
        {
            m_LocalPosition = old.m_LocalPosition;
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
            m_Parent = old.m_Parent;
            if (m_Parent != null)
            {
                m_Parent.children[m_Parent.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.m_Parent = this;
            }
            old.children.Clear();
            old.m_Parent = null;
        }

        /// <summary>Hangs this (detached) transform under a parent, keeping its local values and sending nothing.</summary>
        internal void AttachQuietly(Transform parent)
        {
            m_Parent = parent;
            parent.children.Add(this);
        }

        /// <summary>Copies the local placement of another transform (used by Instantiate).</summary>
        internal virtual void CopyPlacementFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }
    }
}
