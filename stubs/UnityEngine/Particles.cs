// Stand-in for UnityEngine.ParticleSystem (with its main and emission modules and MinMaxCurve) and
// ParticleCollisionEvent: a system's emitting/alive/stopped life on the scaled game clock, no particles drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ParticleCollisionEvent
    {
        readonly Vector3 hitPoint;
        readonly Vector3 hitNormal;
        readonly Vector3 hitVelocity;
        readonly Component hitCollider;

        /// <summary>Stand-in constructor (not Unity API) for a host or test reporting a collision.</summary>
        public ParticleCollisionEvent(Vector3 intersection, Vector3 normal, Vector3 velocity, Component colliderComponent)
        {
            hitPoint = intersection; hitNormal = normal; hitVelocity = velocity; hitCollider = colliderComponent;
        }

        public Vector3 intersection { get { return hitPoint; } }
        public Vector3 normal { get { return hitNormal; } }
        public Vector3 velocity { get { return hitVelocity; } }
        public Component colliderComponent { get { return hitCollider; } }
    }

    /// <summary>
    /// A system emits from Play until Stop, or for main.duration when not looping; its particles then live
    /// main.startLifetime seconds more. It is alive while emitting or while particles live, playing from Play until
    /// no longer alive, then stopped. Time is the scaled game clock and stands still while paused.
    /// Deactivating its GameObject stops and clears it; activating it plays it when main.playOnAwake is set.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float m_Constant;
            public MinMaxCurve(float constant) { m_Constant = constant; }
            public float constant { get { return m_Constant; } set { m_Constant = value; } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.systemDuration; } set { system.Sync(); system.systemDuration = Mathf.Max(0.05f, value); } }
            public bool loop { get { return system.systemLoop; } set { system.Sync(); system.systemLoop = value; } }
            public MinMaxCurve startLifetime { get { return system.systemLifetime; } set { system.Sync(); system.systemLifetime = value; } }
            public bool playOnAwake { get { return system.systemPlayOnAwake; } set { system.systemPlayOnAwake = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            /// <summary>Particles emitted per second.</summary>
            public MinMaxCurve rate { get { return system.systemRate; } set { system.systemRate = value; } }
        }

        [SerializeField] float systemDuration = 5f;
        [SerializeField] bool systemLoop = true;
        [SerializeField] MinMaxCurve systemLifetime = new MinMaxCurve(5f);
        [SerializeField] bool systemPlayOnAwake = true;
        [SerializeField] MinMaxCurve systemRate = new MinMaxCurve(10f);

        bool emitting;
        bool paused;
        float simTime;
        float lastTime;
        float emitStart;
        float particlesUntil;

        readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
        int collisionFrame = -1;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { Sync(); return !paused && AliveSelf; } }
        public bool isStopped { get { Sync(); return !paused && !AliveSelf; } }
        public bool isPaused { get { return paused; } }

        bool AliveSelf { get { return emitting || simTime < particlesUntil; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.PlaySelf(); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.StopSelf(); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.Sync(); ps.paused = true; } }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.Sync(); ps.particlesUntil = ps.simTime; } }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) { ps.Sync(); if (ps.AliveSelf) return true; }
            return false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>();
        }

        void PlaySelf()
        {
            Sync();
            paused = false;
            if (emitting) return;
            emitting = true;
            emitStart = simTime;
        }

        void StopSelf()
        {
            Sync();
            paused = false;
            if (!emitting) return;
            emitting = false;
            particlesUntil = Mathf.Max(particlesUntil, simTime + systemLifetime.constant);
        }

        // Moves the system's own clock on by the scaled game time passed since the last look.
        void Sync()
        {
            float now = Time.time;
            float dt = Mathf.Max(0f, now - lastTime);
            lastTime = now;
            if (paused) return;
            simTime += dt;
            if (emitting && !systemLoop && simTime >= emitStart + systemDuration)
            {
                emitting = false;
                particlesUntil = Mathf.Max(particlesUntil, emitStart + systemDuration + systemLifetime.constant);
            }
        }

        internal override void Activate()
        {
            base.Activate();
            if (systemPlayOnAwake) PlaySelf();
        }

        internal override void Deactivate()
        {
            Sync();
            emitting = false;
            paused = false;
            particlesUntil = simTime;
        }

        // ---- collisions ----
        /// <summary>
        /// Stand-in (not Unity API): reports that this system's particles hit <paramref name="other"/>, as the
        /// simulation would. The event is kept for GetCollisionEvents until the frame ends, and OnParticleCollision
        /// is sent to this GameObject (with <paramref name="other"/>) and to <paramref name="other"/> (with this GameObject).
        /// </summary>
        public void Collide(GameObject other, ParticleCollisionEvent collisionEvent)
        {
            DropOldCollisions();
            if (!collisions.TryGetValue(other, out var list)) collisions[other] = list = new List<ParticleCollisionEvent>();
            list.Add(collisionEvent);
            gameObject.SendMessage("OnParticleCollision", other, SendMessageOptions.DontRequireReceiver);
            if (other != gameObject) other.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>The number of collision events held this frame, enough for any GetCollisionEvents call.</summary>
        public int GetSafeCollisionEventSize()
        {
            DropOldCollisions();
            int count = 0;
            foreach (var list in collisions.Values) count += list.Count;
            return count;
        }

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            DropOldCollisions();
            collisionEvents.Clear();
            if (go != null && collisions.TryGetValue(go, out var list)) collisionEvents.AddRange(list);
            return collisionEvents.Count;
        }

        void DropOldCollisions()
        {
            if (collisionFrame == Time.frameCount) return;
            collisions.Clear();
            collisionFrame = Time.frameCount;
        }
    }
}
