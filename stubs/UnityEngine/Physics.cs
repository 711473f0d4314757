// Stand-in for UnityEngine.Physics, Ray, RaycastHit, Collision and ContactPoint. Each frame the step
// moves the rigidbodies, then finds overlapping colliders and sends OnTrigger*/OnCollision* messages;
// queries (Raycast, OverlapSphere) test the registered colliders' world shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        internal Collider m_This, m_Other;
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider thisCollider { get { return m_This; } }
        public Collider otherCollider { get { return m_Other; } }
    }

    // What a collider is told about the other one it touches.
    public class Collision
    {
        internal Collider m_Collider;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];
        internal Vector3 m_RelativeVelocity;

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform { get { Rigidbody body = rigidbody; return body != null ? body.transform : m_Collider?.transform; } }
        public GameObject gameObject { get { Rigidbody body = rigidbody; return body != null ? body.gameObject : m_Collider?.gameObject; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get; set; } = defaultGravity;

        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly int[] ignoredLayers = new int[32];
        static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        static Physics()
        {
            EngineLoop.physicsSteps.Add(Simulate);
            EngineLoop.OnReset(() =>
            {
                colliders.Clear();
                bodies.Clear();
                contacts.Clear();
                Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
                gravity = defaultGravity;
            });
        }

        // ---- registration (while active and enabled) ----
        internal static void Register(Collider c)
        {
            if (c.registered) return;
            c.registered = true;
            colliders.Add(c);
        }

        internal static void Unregister(Collider c)
        {
            if (!c.registered) return;
            c.registered = false;
            colliders.Remove(c);
            foreach (var key in contacts.Keys.Where(k => k.Item1 == (object)c || k.Item2 == (object)c).ToList()) contacts.Remove(key);
        }

        internal static void Register(Rigidbody body)
        {
            if (body.registered) return;
            body.registered = true;
            bodies.Add(body);
        }

        internal static void Unregister(Rigidbody body)
        {
            if (!body.registered) return;
            body.registered = false;
            bodies.Remove(body);
        }

        internal static IEnumerable<Collider> Colliders() { return colliders.ToArray(); }

        // ---- layer collision matrix (project setting; every pair collides by default) ----
        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
            else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignoredLayers[layer1] & (1 << layer2)) != 0; }

        // ---- queries ----
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (var hit in Hits(origin, direction, maxDistance, layerMask))
                if (!found || hit.m_Distance < hitInfo.m_Distance) { hitInfo = hit; found = true; }
            return found;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Hits(origin, direction, maxDistance, layerMask).ToArray();
        }

        /// <summary>
        /// Every registered collider is tested, triggers included, and no overload takes a
        /// QueryTriggerInteraction argument. Unity also hits triggers by default, but
        /// Physics.queriesHitTriggers or that argument can leave them out, which this stub cannot
        /// do.
        /// </summary>
        static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) yield break;
            foreach (var c in colliders.ToArray())
            {
                if (!InMask(c, layerMask)) continue;
                if (c.WorldShape().Raycast(origin, dir, maxDistance, out float dist, out Vector3 normal))
                    yield return new RaycastHit { m_Point = origin + dir * dist, m_Normal = normal, m_Distance = dist, m_Collider = c };
            }
        }

        /// <summary>
        /// As with raycasts, trigger colliders are always returned here, while Unity's
        /// OverlapSphere can skip them through queriesHitTriggers or a QueryTriggerInteraction
        /// argument.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            Shape sphere = Shape.Sphere(position, radius);
            return colliders.Where(c => InMask(c, layerMask) && Shape.Overlap(sphere, c.WorldShape())).ToArray();
        }

        static bool InMask(Collider c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

        // ---- the frame step ----
        struct Entry
        {
            public Collider collider;
            public Shape shape;
            public Bounds bounds;
            public Rigidbody body;
            public bool hasBody, dynamic;
        }

        struct Message
        {
            public Collider a, b;
            public bool trigger;
            public string phase;
        }

        static void Simulate(float dt)
        {
            foreach (var body in bodies.ToArray())
                if (body.registered) body.Integrate(dt);
            foreach (var c in colliders.ToArray())
                if (c is CharacterController cc) cc.Track(dt);
            DetectContacts();
        }

        static void DetectContacts()
        {
            var entries = colliders.ToArray().Select(c =>
            {
                Shape s = c.WorldShape();
                Rigidbody rb = c.attachedRigidbody;
                return new Entry
                {
                    collider = c, shape = s, bounds = s.Bounds(), body = rb,
                    hasBody = rb != null || c is CharacterController, dynamic = rb != null && !rb.isKinematic
                };
            }).ToArray();

            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < entries.Length; i++)
            {
                for (int j = i + 1; j < entries.Length; j++)
                {
                    Entry a = entries[i], b = entries[j];
                    if (!a.hasBody && !b.hasBody) continue;
                    if (a.collider.gameObject == b.collider.gameObject) continue;
                    if (a.body != null && a.body == b.body) continue;
                    if (GetIgnoreLayerCollision(a.collider.gameObject.layer, b.collider.gameObject.layer)) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && !a.dynamic && !b.dynamic) continue;
                    if (!a.bounds.Intersects(b.bounds) || !Shape.Overlap(a.shape, b.shape)) continue;
                    now[Key(a.collider, b.collider)] = trigger;
                }
            }

            var messages = new List<Message>();
            foreach (var pair in now)
            {
                if (contacts.TryGetValue(pair.Key, out bool was))
                {
                    if (was == pair.Value) { messages.Add(new Message { a = pair.Key.Item1, b = pair.Key.Item2, trigger = pair.Value, phase = "Stay" }); continue; }
                    messages.Add(new Message { a = pair.Key.Item1, b = pair.Key.Item2, trigger = was, phase = "Exit" });
                }
                messages.Add(new Message { a = pair.Key.Item1, b = pair.Key.Item2, trigger = pair.Value, phase = "Enter" });
            }
            foreach (var pair in contacts)
                if (!now.ContainsKey(pair.Key))
                    messages.Add(new Message { a = pair.Key.Item1, b = pair.Key.Item2, trigger = pair.Value, phase = "Exit" });
            contacts = now;

            foreach (var m in messages)
            {
                // A callback may have switched off or destroyed a collider since the overlaps were found.
                if (m.phase != "Exit" && (!m.a.registered || !m.b.registered)) continue;
                if (m.a == null || m.b == null) continue;
                if (m.trigger)
                {
                    Send(m.a, "OnTrigger" + m.phase, m.b);
                    Send(m.b, "OnTrigger" + m.phase, m.a);
                }
                else
                {
                    Send(m.a, "OnCollision" + m.phase, MakeCollision(m.a, m.b, m.phase != "Exit"));
                    Send(m.b, "OnCollision" + m.phase, MakeCollision(m.b, m.a, m.phase != "Exit"));
                }
            }
        }

        static (Collider, Collider) Key(Collider a, Collider b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        /// <summary>
        /// Builds at most one contact point, placed by ContactPosition, with a normal running from
        /// that point toward this shape's centre. Unity fills contacts from the solver's contact
        /// manifold, which can hold several points, with normals taken from the surface geometry.
        /// </summary>
        static Collision MakeCollision(Collider self, Collider other, bool withContact)
        {
            Rigidbody selfBody = self.attachedRigidbody, otherBody = other.attachedRigidbody;
            var collision = new Collision
            {
                m_Collider = other,
                m_RelativeVelocity = (otherBody != null ? otherBody.velocity : Vector3.zero) - (selfBody != null ? selfBody.velocity : Vector3.zero)
            };
            if (withContact)
            {
                Shape s = self.WorldShape(), o = other.WorldShape();
                Vector3 point = ContactPosition(s, o);
                Vector3 normal = (s.center - point).normalized;
                if (normal == Vector3.zero) normal = (s.center - o.center).normalized;
                collision.m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = normal, m_This = self, m_Other = other } };
            }
            return collision;
        }

        // One point for both sides: on a box, the point nearest a sphere's centre; otherwise midway
        // between the two shapes' nearest points.
        static Vector3 ContactPosition(Shape a, Shape b)
        {
            if (b.sphere && !a.sphere) { Shape t = a; a = b; b = t; }
            else if (a.sphere == b.sphere && (a.center.x > b.center.x || (a.center.x == b.center.x && (a.center.y > b.center.y || (a.center.y == b.center.y && a.center.z > b.center.z)))))
            { Shape t = a; a = b; b = t; }
            Vector3 onB = b.ClosestPoint(a.center);
            return (onB + a.ClosestPoint(onB)) * 0.5f;
        }

        // Unity sends contact messages to every script of the collider's GameObject, enabled or not,
        // and to the scripts of its Rigidbody's GameObject when that is another one.
        static void Send(Collider self, string message, object arg)
        {
            GameObject go = self.gameObject;
            Deliver(go, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go) Deliver(body.gameObject, message, arg);
        }

        internal static void Deliver(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var c in go.ComponentsSnapshot())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) mb.CallMessage(message, arg);
        }
    }
}
