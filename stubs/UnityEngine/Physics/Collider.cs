// Stand-in for the Unity engine (not Unity's code): Collider and BoxCollider with world-space bounds.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // World-space axis-aligned box around the collider.
        public Bounds bounds => ComputeBounds();

        internal virtual Bounds ComputeBounds() => new Bounds(transform.position, Vector3.zero);

        // The body this collider belongs to: a Rigidbody on its object or on a parent.
        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal bool IsLive => this != null && m_Enabled && gameObject.activeInHierarchy;

        // True when t is this collider's transform or one of its descendants.
        internal bool IsSelfOrAncestorOf(Transform t)
        {
            Transform own = transform;
            for (; t != null; t = t.parent)
                if ((object)t == own) return true;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] internal Vector3 m_Center = new Vector3(0f, 0f, 0f);
        [SerializeField] internal Vector3 m_Size = new Vector3(1f, 1f, 1f);

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        // The box's 8 corners through the transform (position, rotation, scale of the hierarchy), then enclosed.
        internal override Bounds ComputeBounds()
        {
            Transform t = transform;
            Vector3 h = m_Size * 0.5f;
            var b = new Bounds(t.TransformPoint(m_Center - h), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z);
                b.Encapsulate(t.TransformPoint(m_Center + corner));
            }
            return b;
        }
    }
}
