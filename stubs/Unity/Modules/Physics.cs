// Part of the Unity engine stand-in: colliders with world bounds, OnCollisionEnter/Exit between overlapping
// colliders, Physics.Raycast with layer masks, and the layer names. No bodies are simulated.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A collider's world shape: a box (its world bounds) or, when round, the points within r of the upright
    // segment (x, y0..y1, z): a sphere when y0 == y1, else a capsule.
    internal struct Shape
    {
        public Collider collider;
        public Vector3 min, max;
        public bool round;
        public float x, z, y0, y1, r;

        public static Shape Box(Collider c, Bounds b) => new Shape { collider = c, min = b.min, max = b.max };

        public static Shape Round(Collider c, Vector3 center, float halfSegment, float r)
        {
            Vector3 e = new Vector3(r, r + halfSegment, r);
            return new Shape
            {
                collider = c, min = center - e, max = center + e, round = true,
                x = center.x, z = center.z, y0 = center.y - halfSegment, y1 = center.y + halfSegment, r = r,
            };
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;

        public Collider() { Physics.Hook(); }

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        // triggers are hit by raycasts but get no collision messages
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal virtual Shape GetShape() => Shape.Box(this, bounds);

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));
    }

    // world bounds: the axis-aligned box around the rotated, scaled box
    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 h = m_Size * 0.5f;
                Vector3 ax = t.TransformVector(new Vector3(h.x, 0f, 0f));
                Vector3 ay = t.TransformVector(new Vector3(0f, h.y, 0f));
                Vector3 az = t.TransformVector(new Vector3(0f, 0f, h.z));
                Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                                        Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                                        Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(t.TransformPoint(m_Center), e * 2f);
            }
        }
    }

    // world radius: radius times the largest scale
    public class SphereCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return m_Radius * Math.Max(MaxAbs(s.x, s.y), Math.Abs(s.z)); }
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(m_Center), Vector3.one * (2f * WorldRadius));
        internal override Shape GetShape() => Shape.Round(this, transform.TransformPoint(m_Center), 0f, WorldRadius);
    }

    // an upright capsule (rotation ignored): radius scaled by the larger of x/z scale, height by y scale
    public class CharacterController : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;
        float m_Height = 2f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            float r = m_Radius * MaxAbs(s.x, s.z);
            float half = Math.Max(m_Height * Math.Abs(s.y) * 0.5f, r);
            return Shape.Round(this, transform.TransformPoint(m_Center), half - r, r);
        }

        public override Bounds bounds
        {
            get { Shape sh = GetShape(); return new Bounds((sh.min + sh.max) * 0.5f, sh.max - sh.min); }
        }
    }

    // the game only requires one (AOEStatModifier); bodies are not simulated
    public class Rigidbody : Component { }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Offset;
        Vector2 m_Size = Vector2.one;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        /// <summary>
        /// These bounds ignore the transform's scale and rotation and add the offset unscaled,
        /// unlike Unity, whose BoxCollider2D bounds follow the object's full transform.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + (Vector3)m_Offset, m_Size);
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Collider thisCollider, Collider otherCollider)
        {
            this.point = point; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }
        public Collider thisCollider { get; }   // the receiver's collider
        public Collider otherCollider { get; }  // the other object's collider
    }

    // what the MonoBehaviours of one object get about the other: collider, gameObject and transform are the other's
    public class Collision
    {
        readonly ContactPoint[] m_Contacts;

        public Collision(Collider collider, ContactPoint[] contacts)
        {
            this.collider = collider;
            m_Contacts = contacts ?? Array.Empty<ContactPoint>();
        }

        // the other's, still given when it has been destroyed (its fields stay readable)
        public Collider collider { get; }
        public GameObject gameObject => collider?.m_GameObject;
        public Transform transform => collider?.m_GameObject?.m_Transform;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // Collisions run in Engine.AfterUpdate (after Start, Update, coroutines and the frame's destroys): pairs of
    // enabled, non-trigger colliders on active objects (not the same object or one's ancestor) whose shapes
    // overlap; a pair that starts gets OnCollisionEnter on both objects, one that stops (or loses a side) gets
    // OnCollisionExit. Messages go to every awoken MonoBehaviour of a live, active object, enabled or not.
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // everything but "Ignore Raycast"

        static readonly Dictionary<long, (Collider a, Collider b)> s_Touching = new Dictionary<long, (Collider, Collider)>();
        static readonly HashSet<long> s_Now = new HashSet<long>();
        static readonly List<Shape> s_Shapes = new List<Shape>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Handlers = new Dictionary<(Type, string), MethodInfo>();
        static bool s_Hooked;

        internal static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            Engine.AfterUpdate += Step;
            Engine.ResetHooks += s_Touching.Clear;
        }

        static void Gather(List<Shape> into, bool triggers)
        {
            into.Clear();
            foreach (GameObject g in Engine.LiveObjects())
            {
                if (g.m_Destroyed || !g.m_LifeActive) continue;
                foreach (Component c in g.m_Components)
                    if (c is Collider col && !col.m_Destroyed && col.enabled && (triggers || !col.isTrigger))
                        into.Add(col.GetShape());
            }
        }

        static float Gap(float a0, float a1, float b0, float b1) => Math.Max(0f, Math.Max(b0 - a1, a0 - b1));

        /// <summary>
        /// A box here is its world axis-aligned bounds, so a rotated BoxCollider touches others and
        /// is hit by rays wherever its enclosing box reaches, unlike Unity, which tests the
        /// oriented box itself.
        /// </summary>
        static bool Overlap(in Shape a, in Shape b)
        {
            if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y
                || a.min.z > b.max.z || b.min.z > a.max.z) return false;
            if (!a.round && !b.round) return true;
            if (a.round && b.round)
            {
                float dx = a.x - b.x, dz = a.z - b.z, dy = Gap(a.y0, a.y1, b.y0, b.y1);
                return dx * dx + dy * dy + dz * dz <= (a.r + b.r) * (a.r + b.r);
            }
            Shape s = a.round ? a : b, box = a.round ? b : a;
            float gx = Gap(s.x, s.x, box.min.x, box.max.x), gz = Gap(s.z, s.z, box.min.z, box.max.z);
            float gy = Gap(s.y0, s.y1, box.min.y, box.max.y);
            return gx * gx + gy * gy + gz * gz <= s.r * s.r;
        }

        static bool SameBody(Collider a, Collider b)
        {
            for (Transform t = a.transform; t is not null; t = t.m_Parent) if (ReferenceEquals(t, b.transform)) return true;
            for (Transform t = b.transform; t is not null; t = t.m_Parent) if (ReferenceEquals(t, a.transform)) return true;
            return false;
        }

        static bool Alive(Collider c)
            => !c.m_Destroyed && c.enabled && !c.isTrigger && c.m_GameObject is not null && !c.m_GameObject.m_Destroyed && c.m_GameObject.m_LifeActive;

        /// <summary>
        /// Here any two overlapping colliders get messages, with or without a Rigidbody, and the
        /// check runs once per frame after Update; in Unity the messages need a non-kinematic
        /// Rigidbody on one side and come from the fixed-step physics update before Update.
        /// </summary>
        static void Step()
        {
            Gather(s_Shapes, false);
            s_Shapes.Sort((p, q) => p.min.x.CompareTo(q.min.x));
            s_Now.Clear();
            var enters = new List<(Collider, Collider)>();
            for (int i = 0; i < s_Shapes.Count; i++)
            {
                Shape a = s_Shapes[i];
                for (int j = i + 1; j < s_Shapes.Count && s_Shapes[j].min.x <= a.max.x; j++)
                {
                    Shape b = s_Shapes[j];
                    if (!Overlap(a, b) || SameBody(a.collider, b.collider)) continue;
                    int ia = a.collider.GetInstanceID(), ib = b.collider.GetInstanceID();
                    long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
                    s_Now.Add(key);
                    if (!s_Touching.ContainsKey(key))
                    {
                        s_Touching[key] = (a.collider, b.collider);
                        enters.Add((a.collider, b.collider));
                    }
                }
            }
            var exits = new List<(Collider, Collider)>();
            foreach (var kv in s_Touching) if (!s_Now.Contains(kv.Key)) exits.Add(kv.Value);
            foreach (var (a, b) in exits)
            {
                int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                s_Touching.Remove(ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia);
            }

            foreach (var (a, b) in exits) Pair(a, b, "OnCollisionExit");
            foreach (var (a, b) in enters) Pair(a, b, "OnCollisionEnter");
        }

        static void Pair(Collider a, Collider b, string message)
        {
            // Both sides get this single point, where Unity reports the points at which the shapes
            // actually touch, often several.
            Vector3 point = ContactPointOf(a, b);
            Send(a, b, message, point);
            Send(b, a, message, point);
        }

        // the middle of the two world boxes' overlap (or of the gap between them)
        static Vector3 ContactPointOf(Collider a, Collider b)
        {
            Shape p = a.GetShape(), q = b.GetShape();
            return (Vector3.Max(p.min, q.min) + Vector3.Min(p.max, q.max)) * 0.5f;
        }

        static void Send(Collider self, Collider other, string message, Vector3 point)
        {
            GameObject g = self.m_GameObject;
            if (g is null || g.m_Destroyed || !g.m_LifeActive) return;
            Collision info = null;
            foreach (Component c in g.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed || !mb.m_Awoken) continue;
                MethodInfo m = Handler(mb.GetType(), message);
                if (m == null) continue;
                info ??= new Collision(other, new[] { new ContactPoint(point, self, other) });
                try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new object[] { info } : null, null); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }

        // OnCollisionEnter(Collision) or OnCollisionEnter(), public or not, on the type or its bases
        static MethodInfo Handler(Type type, string name)
        {
            if (s_Handlers.TryGetValue((type, name), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(name, flags, null, new[] { typeof(Collision) }, null) ?? t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            return s_Handlers[(type, name)] = found;
        }

        // ---- raycasts: the nearest collider (triggers included) of an active object whose layer is in the mask;
        // a collider that holds the ray's origin is not hit ----
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
            => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 o = ray.origin, d = ray.direction;
            if (d.sqrMagnitude < 1e-12f) return false;
            var shapes = new List<Shape>();
            Gather(shapes, true);
            float best = maxDistance;
            bool hit = false;
            foreach (Shape s in shapes)
            {
                int layer = s.collider.m_GameObject.layer;
                if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0) continue;
                if (!(s.round ? RayRound(s, o, d, out float t, out Vector3 n) : RayBox(s, o, d, out t, out n)) || t > best) continue;
                best = t;
                hit = true;
                hitInfo = new RaycastHit { point = o + d * t, normal = n, distance = t, collider = s.collider };
            }
            return hit;
        }

        static bool RayBox(in Shape s, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = s.min[i], hi = s.max[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) { t = 0f; normal = default; return false; } continue; }
                float t0 = (lo - oi) / di, t1 = (hi - oi) / di;
                if (t0 > t1) (t0, t1) = (t1, t0);
                if (t0 > tmin) { tmin = t0; axis = i; }
                if (t1 < tmax) tmax = t1;
            }
            t = tmin;
            normal = default;
            if (axis < 0 || tmin > tmax || tmin < 0f) return false;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }

        static bool RayRound(in Shape s, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity;
            normal = default;
            Vector3 nearest = new Vector3(s.x, Mathf.Clamp(o.y, s.y0, s.y1), s.z);
            if ((o - nearest).sqrMagnitude <= s.r * s.r) return false;
            float ox = o.x - s.x, oz = o.z - s.z;
            float a = d.x * d.x + d.z * d.z, b = ox * d.x + oz * d.z, c = ox * ox + oz * oz - s.r * s.r;
            if (a > 1e-12f && b * b - a * c >= 0f)
            {
                float tc = (-b - (float)Math.Sqrt(b * b - a * c)) / a, y = o.y + tc * d.y;
                if (tc >= 0f && y >= s.y0 && y <= s.y1) t = tc;
            }
            foreach (float cy in new[] { s.y0, s.y1 })
            {
                Vector3 oc = o - new Vector3(s.x, cy, s.z);
                float bb = Vector3.Dot(oc, d), disc = bb * bb - (oc.sqrMagnitude - s.r * s.r);
                if (disc < 0f) continue;
                float ts = -bb - (float)Math.Sqrt(disc);
                if (ts >= 0f && ts < t) t = ts;
            }
            if (float.IsPositiveInfinity(t)) return false;
            Vector3 p = o + d * t;
            normal = (p - new Vector3(s.x, Mathf.Clamp(p.y, s.y0, s.y1), s.z)).normalized;
            return true;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the ones the game's code names, from the first user layer (8)
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Ground", 8 }, { "DropZone", 9 }, { "COMBAT_UI2", 10 },
        };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // -1 for a name that is not a layer
        public static int NameToLayer(string layerName)
            => layerName != null && s_Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }
}
