// Stand-in for Unity's physics: colliders as world bounds, raycasts and point overlaps on those bounds, trigger enters, and bodies moved by their velocity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's 3D and 2D physics by testing axis-aligned world bounds. Colliders and 2D
    /// bodies add themselves to static lists, and raycasts and point overlaps scan those lists.
    /// Hooks that run each frame send trigger enters and move 2D bodies by their velocity and
    /// gravity.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        int mask;
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "AlbumPopupLayer" };

        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
        public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] ?? "" : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        public Collider() { all.Add(this); FrameHooks.Ensure(Physics.StepTriggers); }
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal bool Active { get { return !destroyed && go != null && go.Live && enabled; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// The world AABB of the box's eight corners.
        public override Bounds bounds
        {
            get
            {
                Vector3 e = size * 0.5f;
                var b = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
        }
    }

    /// <summary>
    /// Only holds isKinematic; nothing in this stub moves a Rigidbody, whereas Unity moves
    /// non-kinematic bodies under gravity.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
        /// The nearest live enabled collider on the mask whose world bounds the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Collider.all.ToArray())
            {
                if (!c.Active || (layerMask & (1 << c.go.layer)) == 0) continue;
                if (c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                // The test runs on the world bounds, so a rotated BoxCollider is hit anywhere in
                // its enclosing box, where Unity tests the oriented box itself.
                if (!Enter(ray, c.bounds, out float t) || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
            }
            return hitInfo.collider != null;
        }

        /// Slab test: the distance at which the ray enters the box (false when it misses or starts inside).
        static bool Enter(Ray r, Bounds b, out float t)
        {
            t = 0f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 o = r.origin, d = r.direction, lo = b.min, hi = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            t = tmin;
            return true;
        }

        /// Per frame: sends OnTriggerEnter(other) to both sides of each pair of live colliders, one a trigger, whose bounds began to overlap.
        internal static readonly Action StepTriggers = () =>
        {
            Collider.all.RemoveAll(c => c.destroyed);
            var live = Collider.all.Where(c => c.Active).ToList();
            var box = live.Select(c => c.bounds).ToList();
            var now = new HashSet<(int, int)>();
            var enters = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Unlike Unity, a pair needs no Rigidbody on either side, and only
                    // OnTriggerEnter is ever sent, never OnTriggerStay or OnTriggerExit; the check
                    // runs once per frame rather than per fixed physics step.
                    if (!(a.isTrigger || b.isTrigger) || a.go == b.go || !box[i].Intersects(box[j])) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    var key = ia < ib ? (ia, ib) : (ib, ia);
                    now.Add(key);
                    if (!touching.Contains(key)) enters.Add((a, b));
                }
            touching = now;
            foreach (var (a, b) in enters) { SendEnter(a, b); SendEnter(b, a); }
        };
        static void SendEnter(Collider to, Collider other)
        {
            if (!to.Active) return;
            foreach (var mb in to.go.GetComponents<MonoBehaviour>()) EnginePlayer.Message(mb, "OnTriggerEnter", other);
        }
    }

    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        public Collider2D() { all.Add(this); }
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            // Tests the axis-aligned bounds, so for a rotated box this is true at corner points
            // that Unity's shape test would reject.
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
        internal bool Active { get { return !destroyed && go != null && go.Live && enabled; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                Vector2 e = size * 0.5f;
                var b = new Bounds(transform.TransformPoint(offset - e), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(offset + e));
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(e.x, -e.y)));
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(-e.x, e.y)));
                return b;
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        /// The live enabled 2D colliders whose bounds hold the point (x/y only), by increasing z.
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            Collider2D.all.RemoveAll(c => c.destroyed);
            return Collider2D.all.Where(c => c.Active && c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).ToArray();
        }

        /// Per frame: moves each simulated body by its velocity (with gravity) and turns it by its angular velocity.
        internal static readonly Action StepBodies = () =>
        {
            Rigidbody2D.all.RemoveAll(r => r.destroyed);
            float dt = Time.deltaTime;
            foreach (var rb in Rigidbody2D.all.ToArray())
            {
                if (rb.destroyed || !rb.go.Live || !rb.simulated) continue;
                rb.velocity += gravity * rb.gravityScale * dt;
                // Bodies only drift: there are no collisions, mass or drag as in Unity, and each
                // step uses the frame's deltaTime rather than a fixed step.
                rb.position += rb.velocity * dt;
                if (rb.angularVelocity != 0f) rb.transform.rotation = Quaternion.Euler(0f, 0f, rb.angularVelocity * dt) * rb.transform.rotation;
            }
        };
    }

    public class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> all = new List<Rigidbody2D>();
        public Rigidbody2D() { all.Add(this); FrameHooks.Ensure(Physics2D.StepBodies); }
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public bool simulated = true;
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
    }
}
