// Stand-in for the Unity engine (not Unity's code): CharacterController, an upright capsule moved by Move
// that stops at the non-trigger colliders of other objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        [SerializeField] internal Vector3 m_Center = new Vector3(0f, 0f, 0f);
        [SerializeField] internal float m_Radius = 0.5f;
        [SerializeField] internal float m_Height = 2f;

        const float Eps = 1e-4f;      // overlap tolerance, so resting contacts do not block sideways moves

        public bool isGrounded { get; private set; }

        // The capsule stays upright whatever the rotation: radius scales with the larger of X/Z, height with Y.
        internal override Bounds ComputeBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = m_Radius * MathF.Max(MathF.Abs(s.x), MathF.Abs(s.z));
            float half = MathF.Max(m_Height * MathF.Abs(s.y) * 0.5f, r);
            return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, half, r) * 2f);
        }

        // Moves along X, then Z, then Y, each stopped at the face of the first collider in the way.
        // A downward move lands on the highest top it reaches (lifting the capsule out of a floor it sank
        // into, up to its centre) and sets isGrounded; as in Unity, a move with no downward part is not
        // grounded.
        public void Move(Vector3 motion)
        {
            isGrounded = false;
            if (!m_Enabled || !gameObject.activeInHierarchy) return;

            var blockers = new List<Bounds>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if ((object)c != this && c.IsLive && !c.isTrigger && !IsSelfOrAncestorOf(c.transform))
                    blockers.Add(c.bounds);

            Bounds start = bounds;
            float[] mn = { start.min.x, start.min.y, start.min.z };
            float[] mx = { start.max.x, start.max.y, start.max.z };
            float[] want = { motion.x, motion.y, motion.z };
            float[] done = new float[3];
            bool grounded = false;

            foreach (int a in new[] { 0, 2, 1 })
            {
                float step = want[a];
                if (step == 0f) continue;
                bool hit = false;
                foreach (Bounds o in blockers)
                {
                    float[] omn = { o.min.x, o.min.y, o.min.z };
                    float[] omx = { o.max.x, o.max.y, o.max.z };
                    if (!OverlapsAcross(a, mn, mx, omn, omx)) continue;
                    if (a == 1 && step < 0f)
                    {
                        float top = omx[1];
                        if (top > mn[1] + want[1] && top <= (mn[1] + mx[1]) * 0.5f)
                        {
                            step = MathF.Max(step, top - mn[1]);
                            hit = true;
                        }
                    }
                    else if (step > 0f)
                    {
                        if (mx[a] <= omn[a] + Eps && mx[a] + step > omn[a])
                        {
                            step = MathF.Max(0f, omn[a] - mx[a]);
                            hit = true;
                        }
                    }
                    else if (mn[a] >= omx[a] - Eps && mn[a] + step < omx[a])
                    {
                        step = MathF.Min(0f, omx[a] - mn[a]);
                        hit = true;
                    }
                }
                mn[a] += step;
                mx[a] += step;
                done[a] = step;
                if (hit && a == 1 && want[1] < 0f) grounded = true;
            }

            transform.position += new Vector3(done[0], done[1], done[2]);
            isGrounded = grounded;
        }

        // Whether two boxes overlap (by more than Eps) on the two axes other than a.
        static bool OverlapsAcross(int a, float[] mn, float[] mx, float[] omn, float[] omx)
        {
            for (int k = 0; k < 3; k++)
                if (k != a && !(mn[k] < omx[k] - Eps && mx[k] > omn[k] + Eps)) return false;
            return true;
        }
    }
}
