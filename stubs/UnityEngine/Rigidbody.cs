// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints: a body whose velocity the
// stand-in's Physics step integrates (forces, gravity, drag) and applies to its transform. No solver:
// bodies pass through each other and only receive the contact messages.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Fixed at Unity's default of 7 radians per second; in Unity maxAngularVelocity is a
        /// property each body can change.
        /// </summary>
        const float maxAngularVelocity = 7f;

        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints;

        Vector3 linear, angular;
        Vector3 pendingAcceleration, pendingVelocityChange, pendingAngularAcceleration, pendingAngularChange;
        Vector3? targetPosition;
        Quaternion? targetRotation;
        internal bool registered;

        public Vector3 velocity { get { return linear; } set { linear = value; } }
        public Vector3 angularVelocity { get { return angular; } set { angular = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(1e-7f, value); } }
        public float drag { get { return m_Drag; } set { m_Drag = Math.Max(0f, value); } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / m_Mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / m_Mass; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }
        public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                // One scalar inertia divides the torque on every axis, while Unity divides by a
                // per-axis inertia tensor, so long or flat bodies turn equally easily about each
                // axis here.
                case ForceMode.Force: pendingAngularAcceleration += torque / Inertia(); break;
                case ForceMode.Acceleration: pendingAngularAcceleration += torque; break;
                case ForceMode.Impulse: pendingAngularChange += torque / Inertia(); break;
                case ForceMode.VelocityChange: pendingAngularChange += torque; break;
            }
        }

        public void MovePosition(Vector3 position) { targetPosition = position; }
        public void MoveRotation(Quaternion rot) { targetRotation = rot; }

        // A scalar moment of inertia: the mean of a solid box's three moments, the box being the
        // world bounds of the colliders attached to this body (a unit cube when there are none).
        float Inertia()
        {
            Bounds? all = null;
            foreach (var c in Physics.Colliders())
            {
                if (c.attachedRigidbody != this) continue;
                Bounds b = c.bounds;
                if (all == null) all = b;
                else { Bounds e = all.Value; e.Encapsulate(b); all = e; }
            }
            Vector3 s = all.HasValue ? all.Value.size : Vector3.one;
            float k = (s.x * s.x + s.y * s.y + s.z * s.z) / 18f;
            return m_Mass * Math.Max(k, 1e-4f);
        }

        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (!m_IsKinematic)
            {
                linear += pendingVelocityChange + pendingAcceleration * dt;
                if (m_UseGravity) linear += Physics.gravity * dt;
                linear *= Mathf.Clamp01(1f - m_Drag * dt);
                angular += pendingAngularChange + pendingAngularAcceleration * dt;
                angular *= Mathf.Clamp01(1f - m_AngularDrag * dt);
                if (angular.magnitude > maxAngularVelocity) angular = angular.normalized * maxAngularVelocity;
                ApplyConstraints();
            }
            pendingAcceleration = pendingVelocityChange = pendingAngularAcceleration = pendingAngularChange = Vector3.zero;

            if (targetPosition.HasValue) t.position = targetPosition.Value;
            else if (!m_IsKinematic) t.position += linear * dt;
            if (targetRotation.HasValue) t.rotation = targetRotation.Value;
            else if (!m_IsKinematic && angular.sqrMagnitude > 0f)
                t.rotation = Quaternion.AngleAxis(angular.magnitude * dt * Mathf.Rad2Deg, angular.normalized) * t.rotation;
            targetPosition = null;
            targetRotation = null;
        }

        void ApplyConstraints()
        {
            var c = m_Constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) linear.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) linear.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) linear.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) angular.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) angular.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) angular.z = 0f;
        }

        internal override void Activate()
        {
            base.Activate();
            if (!destroyed) Physics.Register(this);
        }
        internal override void Deactivate() { Physics.Unregister(this); }
        internal override void DestroyMessage() { Physics.Unregister(this); }
    }
}
