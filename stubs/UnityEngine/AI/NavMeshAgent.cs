// Stand-in for UnityEngine.AI.NavMeshAgent: no navigation mesh; the agent's path is the straight line to
// its destination, along which each frame moves its transform at its speed (turning it at angularSpeed).
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_AngularSpeed = 120f;
        [SerializeField] float m_Acceleration = 8f;
        [SerializeField] float m_StoppingDistance;
        [SerializeField] int m_AvoidancePriority = 50;
        [SerializeField] bool m_UpdateRotation = true;

        Vector3 target;
        bool pathSet;
        bool stopped;
        Vector3 currentVelocity;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float angularSpeed { get { return m_AngularSpeed; } set { m_AngularSpeed = value; } }
        /// <summary>
        /// Acceleration and avoidancePriority are stored but never read: the agent moves at full
        /// speed at once, whereas Unity's accelerates.
        /// </summary>
        public float acceleration { get { return m_Acceleration; } set { m_Acceleration = value; } }
        public float stoppingDistance { get { return m_StoppingDistance; } set { m_StoppingDistance = value; } }
        public int avoidancePriority { get { return m_AvoidancePriority; } set { m_AvoidancePriority = value; } }
        public bool updateRotation { get { return m_UpdateRotation; } set { m_UpdateRotation = value; } }

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool hasPath { get { return pathSet; } }
        /// <summary>
        /// Always false here; Unity computes paths asynchronously, so it can be true just after
        /// SetDestination.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool isStopped { get { return stopped; } set { stopped = value; if (value) currentVelocity = Vector3.zero; } }

        public Vector3 destination { get { return pathSet ? target : transform.position; } set { SetDestination(value); } }
        public float remainingDistance { get { return pathSet ? Vector3.Distance(transform.position, target) : 0f; } }
        public Vector3 velocity { get { return currentVelocity; } }

        // Toward the destination at full speed, zero once within the stopping distance.
        public Vector3 desiredVelocity
        {
            get
            {
                if (!pathSet || !isOnNavMesh) return Vector3.zero;
                Vector3 to = target - transform.position;
                float dist = to.magnitude;
                if (dist <= Math.Max(m_StoppingDistance, 1e-4f)) return Vector3.zero;
                return to / dist * m_Speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            this.target = target;
            pathSet = true;
            return true;
        }

        public void Stop() { isStopped = true; }
        public void Resume() { isStopped = false; }
        public void ResetPath() { pathSet = false; currentVelocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        internal void Move(float dt)
        {
            Vector3 want = desiredVelocity;
            if (stopped || want == Vector3.zero) { currentVelocity = Vector3.zero; return; }
            Transform t = transform;
            Vector3 to = target - t.position;
            float dist = to.magnitude;
            Vector3 dir = to / dist;
            float step = Math.Min(m_Speed * dt, dist - m_StoppingDistance);
            if (step <= 0f) { currentVelocity = Vector3.zero; return; }
            t.position += dir * step;
            currentVelocity = dir * (step / dt);
            var flat = new Vector3(dir.x, 0f, dir.z);
            if (m_UpdateRotation && flat.sqrMagnitude > 1e-8f)
                t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(flat), m_AngularSpeed * dt);
        }

        internal override void OnEnabled() { NavMeshStep.agents.Add(this); }
        internal override void OnDisabled()
        {
            NavMeshStep.agents.Remove(this);
            pathSet = false;
            currentVelocity = Vector3.zero;
        }
    }

    // Moves the enabled agents once a frame (not a Unity type).
    internal static class NavMeshStep
    {
        internal static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

        static NavMeshStep()
        {
            EngineLoop.physicsSteps.Add(dt => { foreach (var a in agents.ToArray()) if (a.isActiveAndEnabled) a.Move(dt); });
            EngineLoop.OnReset(agents.Clear);
        }
    }
}
