// Stand-in for the Unity engine (not Unity's code): Rigidbody (moved by its velocity in Physics.Simulate),
// ForceMode and Collision.
using System;

namespace UnityEngine
{
    public enum ForceMode { Impulse = 1 }

    public class Rigidbody : Component
    {
        [SerializeField] internal float m_Mass = 1f;
        [SerializeField] internal bool m_UseGravity = true;
        [SerializeField] internal bool m_IsKinematic;
        [SerializeField] internal float m_Drag;
        Vector3 m_Velocity, m_AngularVelocity;
        // Forces added since the last physics step; the step applies them, as Unity does.
        internal Vector3 m_PendingVelocityChange;

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public Vector3 angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
        public float mass { get => m_Mass; set => m_Mass = MathF.Max(value, 1e-7f); }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        // Linear damping: each step the velocity is divided by (1 + drag * dt).
        public float drag { get => m_Drag; set => m_Drag = MathF.Max(value, 0f); }

        // Forces on a kinematic body are ignored, as in Unity; the velocity changes at the next step.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Impulse: m_PendingVelocityChange += force / m_Mass; break;
            }
        }
    }

    // What one side of a collision learns about the other side.
    public class Collision
    {
        public GameObject gameObject { get; }
        public Transform transform { get; }

        internal Collision(Collider other)
        {
            gameObject = other.gameObject;
            Rigidbody body = other.attachedRigidbody;
            transform = body != null ? body.transform : other.transform;
        }
    }
}
