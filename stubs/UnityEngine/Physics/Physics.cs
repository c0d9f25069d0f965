// Stand-in for the Unity engine (not Unity's code): Physics, a plain step (bodies move by their velocity,
// slowed by their drag; no gravity or collision response) that sends OnTriggerEnter/OnCollisionEnter
// when colliders start to overlap, and OverlapSphere.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Overlaps are judged on axis-aligned bounds rather than collider shapes, and only entering is
    /// reported: no Stay or Exit messages follow, unlike Unity.
    /// </summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static HashSet<Pair> touching = new HashSet<Pair>();

        public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers);

        // Colliders (triggers included) on active objects whose bounds meet the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        // Called by the player loop once per frame, before Update.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb == null || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                rb.velocity += rb.m_PendingVelocityChange;
                rb.m_PendingVelocityChange = Vector3.zero;
                if (rb.m_Drag > 0f) rb.velocity /= 1f + rb.m_Drag * dt;
                Vector3 v = rb.velocity;
                if (v.sqrMagnitude > 0f) rb.transform.position += v * dt;
            }

            var live = new List<(Collider col, Bounds box, Rigidbody body, bool mover)>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.IsLive) continue;
                Rigidbody body = c.attachedRigidbody;
                live.Add((c, c.bounds, body, body != null || c is CharacterController));
            }

            var now = new HashSet<Pair>();
            var started = new List<Pair>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i];
                    var b = live[j];
                    // Unlike Unity, OnCollisionEnter is sent between two kinematic bodies, where
                    // Unity needs a non-kinematic body on one side. A collider on an ancestor of
                    // the other never reports here, even with a separate body.
                    if (!a.mover && !b.mover) continue;
                    if (a.body != null && (object)a.body == b.body) continue;
                    if (a.col.IsSelfOrAncestorOf(b.col.transform) || b.col.IsSelfOrAncestorOf(a.col.transform)) continue;
                    if (!a.box.Intersects(b.box)) continue;
                    var pair = new Pair(a.col, b.col);
                    now.Add(pair);
                    if (!touching.Contains(pair)) started.Add(pair);
                }
            }
            touching = now;

            foreach (Pair p in started)
            {
                if (p.A.isTrigger || p.B.isTrigger)
                {
                    Send(p.A, "OnTriggerEnter", p.B);
                    Send(p.B, "OnTriggerEnter", p.A);
                }
                else
                {
                    Send(p.A, "OnCollisionEnter", new Collision(p.B));
                    Send(p.B, "OnCollisionEnter", new Collision(p.A));
                }
            }
        }

        // To the collider's object, and to its body's object when that is another one (a parent).
        static void Send(Collider self, string message, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            if (go != null && go.activeInHierarchy) go.SendMessageInternal(message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessageInternal(message, arg);
        }

        // An unordered pair of colliders, compared by reference.
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider A, B;
            public Pair(Collider a, Collider b) { A = a; B = b; }
            public bool Equals(Pair o) =>
                (ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B)) || (ReferenceEquals(A, o.B) && ReferenceEquals(B, o.A));
            public override bool Equals(object obj) => obj is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
        }
    }
}
