// Stand-in for UnityEngine.Collider2D, BoxCollider2D, Rigidbody2D and their enums: boxes in world x/y
// that send OnTriggerEnter2D/OnTriggerStay2D/OnTriggerExit2D(Collider2D) when they start, keep and stop
// overlapping, one of them being a trigger and one having a Rigidbody2D; a collider switched off while
// touching sends OnTriggerExit2D at the next step, as 2D physics does by default. No 2D motion or solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;
        internal bool registered;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        // The world box: centre and half size in x/y.
        internal abstract void WorldBox(out Vector2 center, out Vector2 half);

        internal override void OnEnabled() { Physics2DStep.Register(this); }
        internal override void OnDisabled() { Physics2DStep.Unregister(this); }
        internal override void DestroyMessage() { Physics2DStep.Unregister(this); }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        /// <summary>
        /// The box ignores the transform's rotation and stays axis-aligned, whereas Unity's
        /// BoxCollider2D turns with the z rotation of its transform.
        /// </summary>
        internal override void WorldBox(out Vector2 center, out Vector2 half)
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            center = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            half = new Vector2(Math.Abs(m_Size.x * s.x) * 0.5f, Math.Abs(m_Size.y * s.y) * 0.5f);
        }
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] bool m_IsKinematic;
        [SerializeField] CollisionDetectionMode2D m_CollisionDetection;
        [SerializeField] RigidbodyConstraints2D m_Constraints;

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public CollisionDetectionMode2D collisionDetectionMode { get { return m_CollisionDetection; } set { m_CollisionDetection = value; } }
        public RigidbodyConstraints2D constraints { get { return m_Constraints; } set { m_Constraints = value; } }
    }

    // The 2D frame step (not a Unity type).
    internal static class Physics2DStep
    {
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly List<(Collider2D, Collider2D)> exitsOnDisable = new List<(Collider2D, Collider2D)>();

        static Physics2DStep()
        {
            EngineLoop.physicsSteps.Add(Simulate);
            EngineLoop.OnReset(() => { colliders.Clear(); contacts.Clear(); exitsOnDisable.Clear(); });
        }

        internal static void Register(Collider2D c)
        {
            if (c.registered) return;
            c.registered = true;
            colliders.Add(c);
        }

        internal static void Unregister(Collider2D c)
        {
            if (!c.registered) return;
            c.registered = false;
            colliders.Remove(c);
            foreach (var pair in contacts)
                if (pair.Item1 == (object)c || pair.Item2 == (object)c) exitsOnDisable.Add(pair);
            contacts.RemoveWhere(k => k.Item1 == (object)c || k.Item2 == (object)c);
        }

        static void Simulate(float dt)
        {
            var list = colliders.ToArray();
            var boxes = new (Vector2 center, Vector2 half, Rigidbody2D body)[list.Length];
            for (int i = 0; i < list.Length; i++)
            {
                list[i].WorldBox(out Vector2 c, out Vector2 h);
                boxes[i] = (c, h, list[i].GetComponentInParent<Rigidbody2D>());
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < list.Length; i++)
                for (int j = i + 1; j < list.Length; j++)
                {
                    Collider2D a = list[i], b = list[j];
                    // Pairs without a trigger are dropped, so OnCollisionEnter2D,
                    // OnCollisionStay2D and OnCollisionExit2D are never sent. Unity sends them
                    // when two non-trigger colliders touch and one of them has a dynamic
                    // Rigidbody2D.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (boxes[i].body == null && boxes[j].body == null) continue;
                    if (a.gameObject == b.gameObject || (boxes[i].body != null && boxes[i].body == boxes[j].body)) continue;
                    Vector2 d = boxes[i].center - boxes[j].center, r = boxes[i].half + boxes[j].half;
                    if (Math.Abs(d.x) < r.x && Math.Abs(d.y) < r.y)
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }

            var messages = new List<(Collider2D, Collider2D, string)>();
            foreach (var pair in exitsOnDisable) messages.Add((pair.Item1, pair.Item2, "OnTriggerExit2D"));
            exitsOnDisable.Clear();
            foreach (var pair in now) messages.Add((pair.Item1, pair.Item2, contacts.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D"));
            foreach (var pair in contacts) if (!now.Contains(pair)) messages.Add((pair.Item1, pair.Item2, "OnTriggerExit2D"));
            contacts = now;

            foreach (var (a, b, message) in messages)
            {
                if (message != "OnTriggerExit2D" && (!a.registered || !b.registered)) continue;
                Send(a, message, b);
                Send(b, message, a);
            }
        }

        static void Send(Collider2D self, string message, Collider2D other)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            Physics.Deliver(go, message, other);
            Rigidbody2D body = self.GetComponentInParent<Rigidbody2D>();
            if (body != null && body.gameObject != go) Physics.Deliver(body.gameObject, message, other);
        }
    }
}
