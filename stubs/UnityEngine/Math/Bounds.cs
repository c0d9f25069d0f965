// Stand-in for the Unity engine (not Unity's code): Bounds, an axis-aligned box in world space.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 m_Center, m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        // Touching boxes intersect.
        public bool Intersects(Bounds o)
        {
            Vector3 a0 = min, a1 = max, b0 = o.min, b1 = o.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }

        public void Encapsulate(Vector3 point)
        {
            Vector3 a0 = min, a1 = max;
            SetMinMax(new Vector3(MathF.Min(a0.x, point.x), MathF.Min(a0.y, point.y), MathF.Min(a0.z, point.z)),
                      new Vector3(MathF.Max(a1.x, point.x), MathF.Max(a1.y, point.y), MathF.Max(a1.z, point.z)));
        }

        /// <summary>
        /// Public in Unity, as is SqrDistance; internal in this stub, so game code cannot call
        /// either.
        /// </summary>
        internal Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 a0 = min, a1 = max;
            return new Vector3(Mathf.Clamp(p.x, a0.x, a1.x), Mathf.Clamp(p.y, a0.y, a1.y), Mathf.Clamp(p.z, a0.z, a1.z));
        }

        internal float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;

        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }
}
