// Stand-in for UnityEngine.Collider, SphereCollider, BoxCollider and CharacterController: plain world
// shapes (spheres and oriented boxes) that the stand-in's Physics registers while active and enabled.
using System;

namespace UnityEngine
{
    // A collider's shape in world space: a sphere, or a box given by its centre, unit axes and half sizes.
    internal struct Shape
    {
        public bool sphere;
        public Vector3 center;
        public float radius;
        public Vector3 ax, ay, az;
        public Vector3 half;

        public static Shape Sphere(Vector3 center, float radius)
        {
            return new Shape { sphere = true, center = center, radius = Math.Abs(radius) };
        }

        public static Shape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            return new Shape
            {
                center = center,
                ax = rotation * Vector3.right, ay = rotation * Vector3.up, az = rotation * Vector3.forward,
                half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z))
            };
        }

        public Bounds Bounds()
        {
            if (sphere) return new Bounds(center, Vector3.one * (2f * radius));
            var e = new Vector3(
                Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
                Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
                Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
            return new Bounds(center, e * 2f);
        }

        Vector3 ToLocal(Vector3 p)
        {
            Vector3 d = p - center;
            return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az));
        }

        public bool Contains(Vector3 p)
        {
            if (sphere) return (p - center).sqrMagnitude <= radius * radius;
            Vector3 l = ToLocal(p);
            return Math.Abs(l.x) <= half.x && Math.Abs(l.y) <= half.y && Math.Abs(l.z) <= half.z;
        }

        // The point of the shape nearest to p (p itself when inside).
        public Vector3 ClosestPoint(Vector3 p)
        {
            if (sphere)
            {
                Vector3 d = p - center;
                return d.sqrMagnitude <= radius * radius ? p : center + d.normalized * radius;
            }
            Vector3 l = ToLocal(p);
            l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            return center + ax * l.x + ay * l.y + az * l.z;
        }

        // A ray (direction normalized) starting outside the shape; a ray starting inside hits nothing.
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (sphere)
            {
                Vector3 m = origin - center;
                float b = Vector3.Dot(m, dir);
                float c = m.sqrMagnitude - radius * radius;
                if (c <= 0f || b > 0f) return false;
                float disc = b * b - c;
                if (disc < 0f) return false;
                float t = -b - (float)Math.Sqrt(disc);
                if (t > maxDistance) return false;
                distance = Math.Max(0f, t);
                normal = (origin + dir * distance - center).normalized;
                return true;
            }
            Vector3 o = ToLocal(origin);
            var d = new Vector3(Vector3.Dot(dir, ax), Vector3.Dot(dir, ay), Vector3.Dot(dir, az));
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 1f;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], h = half[i];
                if (Math.Abs(oi) > h) inside = false;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (Math.Abs(oi) > h) return false;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = di > 0f ? -1f : 1f; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (inside || axis < 0 || tmin < 0f || tmin > maxDistance) return false;
            distance = tmin;
            normal = (axis == 0 ? ax : axis == 1 ? ay : az) * sign;
            return true;
        }

        public static bool Overlap(Shape a, Shape b)
        {
            if (a.sphere && b.sphere)
            {
                float r = a.radius + b.radius;
                return (a.center - b.center).sqrMagnitude <= r * r;
            }
            if (a.sphere) return (b.ClosestPoint(a.center) - a.center).sqrMagnitude <= a.radius * a.radius;
            if (b.sphere) return (a.ClosestPoint(b.center) - b.center).sqrMagnitude <= b.radius * b.radius;
            return BoxesOverlap(a, b);
        }

        // Separating-axis test of two oriented boxes (the 3 + 3 face axes and the 9 edge cross products).
        static bool BoxesOverlap(Shape a, Shape b)
        {
            Vector3[] A = { a.ax, a.ay, a.az }, B = { b.ax, b.ay, b.az };
            float[] ea = { a.half.x, a.half.y, a.half.z }, eb = { b.half.x, b.half.y, b.half.z };
            var R = new float[3, 3];
            var absR = new float[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    R[i, j] = Vector3.Dot(A[i], B[j]);
                    absR[i, j] = Math.Abs(R[i, j]) + 1e-6f;
                }
            Vector3 tv = b.center - a.center;
            float[] t = { Vector3.Dot(tv, A[0]), Vector3.Dot(tv, A[1]), Vector3.Dot(tv, A[2]) };
            for (int i = 0; i < 3; i++)
            {
                float rb = eb[0] * absR[i, 0] + eb[1] * absR[i, 1] + eb[2] * absR[i, 2];
                if (Math.Abs(t[i]) > ea[i] + rb) return false;
            }
            for (int j = 0; j < 3; j++)
            {
                float ra = ea[0] * absR[0, j] + ea[1] * absR[1, j] + ea[2] * absR[2, j];
                if (Math.Abs(t[0] * R[0, j] + t[1] * R[1, j] + t[2] * R[2, j]) > ra + eb[j]) return false;
            }
            for (int i = 0; i < 3; i++)
            {
                int i1 = (i + 1) % 3, i2 = (i + 2) % 3;
                for (int j = 0; j < 3; j++)
                {
                    int j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                    float ra = ea[i1] * absR[i2, j] + ea[i2] * absR[i1, j];
                    float rb = eb[j1] * absR[i, j2] + eb[j2] * absR[i, j1];
                    if (Math.Abs(t[i2] * R[i1, j] - t[i1] * R[i2, j]) > ra + rb) return false;
                }
            }
            return true;
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        internal bool registered;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (go == null || !awoken || destroyed || !go.activeInHierarchy) return;
                if (value) Physics.Register(this); else Physics.Unregister(this);
            }
        }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return go != null ? go.GetComponentInParent<Rigidbody>() : null; } }
        /// <summary>
        /// Bounds are computed from the transform even while the collider is disabled or its object
        /// is inactive, whereas Unity returns an empty box in those cases.
        /// </summary>
        public Bounds bounds { get { return WorldShape().Bounds(); } }
        public Vector3 ClosestPoint(Vector3 position) { return WorldShape().ClosestPoint(position); }

        internal abstract Shape WorldShape();

        internal static float MaxScale(Vector3 s) { return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }

        internal override void Activate()
        {
            base.Activate();
            if (m_Enabled && !destroyed) Physics.Register(this);
        }
        internal override void Deactivate() { Physics.Unregister(this); }
        internal override void DestroyMessage() { Physics.Unregister(this); }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Shape WorldShape()
        {
            Transform t = transform;
            return Shape.Sphere(t.TransformPoint(m_Center), m_Radius * MaxScale(t.lossyScale));
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Shape WorldShape()
        {
            Transform t = transform;
            return Shape.Box(t.TransformPoint(m_Center), t.rotation, Vector3.Scale(m_Size, t.lossyScale) * 0.5f);
        }
    }

    // An upright capsule, taken as an upright box for overlaps; its velocity is the movement of its
    // transform over the last physics step.
    public class CharacterController : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        Vector3 lastPosition;
        bool tracked;

        public Vector3 velocity { get; private set; }

        internal override Shape WorldShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            // The box's corners reach beyond Unity's rounded capsule, so overlaps near the caps
            // and vertical edges report contacts that the real capsule would not.
            return Shape.Box(t.TransformPoint(m_Center), Quaternion.identity, new Vector3(r, Math.Max(m_Height * Math.Abs(s.y) * 0.5f, r), r));
        }

        internal void Track(float dt)
        {
            Vector3 p = transform.position;
            velocity = tracked && dt > 0f ? (p - lastPosition) / dt : Vector3.zero;
            lastPosition = p;
            tracked = true;
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            tracked = false;
            velocity = Vector3.zero;
        }
    }
}
