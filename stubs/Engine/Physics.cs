// Stand-in for Unity's physics (colliders, Rigidbody, Physics queries, LayerMask): plain box physics, written for this game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    // Every collider is the world box around its transformed local box (a unit box unless a BoxCollider says otherwise).
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        static Collider() => Physics.Hook();
        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds
        {
            get
            {
                LocalBox(out Vector3 c, out Vector3 s);
                Vector3 min = Vector3.one * float.MaxValue, max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(c + Vector3.Scale(s / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
                    min = Vector3.Min(min, p); max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            if (!Physics.Slab(bounds, ray.origin, ray.direction, out float t) || t > maxDistance) return false;
            hit = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = this };
            return true;
        }
    }

    /// <summary>
    /// Holds only the convex flag and collides as the unit box around its transform, whereas
    /// Unity's MeshCollider uses its mesh's shape.
    /// </summary>
    public class MeshCollider : Collider { public bool convex; }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// angularVelocity is stored but never turns the body, and there is no drag; Unity rotates
        /// a body by its angularVelocity and damps motion with drag and angularDrag.
        /// </summary>
        public Vector3 velocity, angularVelocity;
        public float mass = 1;
        public bool useGravity = true, isKinematic;
        Vector3 accel;
        static Rigidbody() => Physics.Hook();

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: accel += f / mass; break;
                case ForceMode.Acceleration: accel += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }

        // Moves the body, then sets a falling body down on a solid collider its centre was above (no rotation).
        internal void Step(float dt, List<Collider> all)
        {
            if (isKinematic) { velocity = angularVelocity = accel = Vector3.zero; return; }
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += accel * dt; accel = Vector3.zero;
            var mine = all.FindAll(c => !c.isTrigger && c.attachedRigidbody == this);
            var before = mine.ConvertAll(c => c.bounds.center.y);
            transform.position += velocity * dt;
            // A rising body is never pushed back, and nothing stops sideways motion into other
            // colliders; Unity's solver resolves overlaps in every direction.
            if (velocity.y > 0) return;
            float lift = 0;
            foreach (var o in all)
            {
                if (o.isTrigger || o.attachedRigidbody == this) continue;
                Bounds ob = o.bounds;
                for (int i = 0; i < mine.Count; i++)
                {
                    Bounds mb = mine[i].bounds;
                    bool overXZ = mb.min.x < ob.max.x && ob.min.x < mb.max.x && mb.min.z < ob.max.z && ob.min.z < mb.max.z;
                    if (overXZ && mb.min.y < ob.max.y && before[i] >= ob.max.y - 1e-3f) lift = Mathf.Max(lift, ob.max.y - mb.min.y);
                }
            }
            if (lift <= 0) return;
            transform.position += Vector3.up * lift;
            velocity = new Vector3(velocity.x * 0.8f, 0, velocity.z * 0.8f);
        }
    }

    /// <summary>
    /// Has no normal, UV or barycentric data, unlike Unity's RaycastHit.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>
    /// Gives only the other collider and its objects; Unity's Collision also carries contact
    /// points, relativeVelocity and impulse.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; }
        internal Collision(Collider c) { collider = c; }
        public GameObject gameObject => collider.attachedRigidbody is Rigidbody r && r != null ? r.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct LayerMask
    {
        public int value;
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };
        public static void SetLayer(int index, string name) => names[index] = name;
        public static int NameToLayer(string name) => name == null ? -1 : Array.IndexOf(names, name);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static Physics() => Loop.PhysicsStep += Step;
        internal static void Hook() { }

        static List<Collider> Live()
        {
            var l = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>()) if (c.enabled && c.gameObject.activeInHierarchy) l.Add(c);
            return l;
        }

        static void Step(float dt)
        {
            var all = Live();
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(dt, all);
            var now = new HashSet<(Collider, Collider)>();
            var bs = all.ConvertAll(c => c.bounds);
            var rbs = all.ConvertAll(c => c.attachedRigidbody);
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    if (ra == rb || !bs[i].Intersects(bs[j], 1e-4f)) continue;
                    bool trig = all[i].isTrigger || all[j].isTrigger;
                    if (!trig && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
                    now.Add(all[i].GetInstanceID() < all[j].GetInstanceID() ? (all[i], all[j]) : (all[j], all[i]));
                }
            var before = contacts;
            contacts = now;
            foreach (var p in now) Send(p, before.Contains(p) ? "Stay" : "Enter");
            foreach (var p in before)
                if (!now.Contains(p)) Send(p, "Exit");
        }

        static bool Alive(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        static void Send((Collider a, Collider b) p, string phase)
        {
            bool trig = p.a.isTrigger || p.b.isTrigger;
            To(p.a, p.b, phase, trig);
            To(p.b, p.a, phase, trig);
        }

        // As in Unity, no message goes to or about a collider disabled, deactivated or destroyed earlier in the step,
        // nor an exit for one that was so while touching.
        static void To(Collider self, Collider other, string phase, bool trig)
        {
            if (!Alive(self) || !Alive(other)) return;
            object arg = trig ? other : new Collision(other);
            string msg = (trig ? "OnTrigger" : "OnCollision") + phase;
            self.gameObject.SendToBehaviours(msg, arg);
            var r = self.attachedRigidbody;
            if (r != null && r.gameObject != self.gameObject) r.gameObject.SendToBehaviours(msg, arg);
        }

        static float C(Vector3 v, int k) => k == 0 ? v.x : k == 1 ? v.y : v.z;

        // Entry distance of a ray into a box; false when it misses or starts inside.
        internal static bool Slab(Bounds b, Vector3 o, Vector3 d, out float t)
        {
            float tn = float.NegativeInfinity, tf = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            d = d.normalized;
            for (int k = 0; k < 3; k++)
            {
                float ok = C(o, k), dk = C(d, k), lo = C(min, k), hi = C(max, k);
                if (MathF.Abs(dk) < 1e-9f) { if (ok < lo || ok > hi) { t = 0; return false; } continue; }
                float t0 = (lo - ok) / dk, t1 = (hi - ok) / dk;
                if (t0 > t1) (t0, t1) = (t1, t0);
                tn = MathF.Max(tn, t0); tf = MathF.Min(tf, t1);
            }
            t = tn;
            return tn >= 0 && tn <= tf;
        }

        // A sphere cast is a ray cast against boxes grown by the radius; the point is the nearest one on the real box.
        static bool Cast(Vector3 origin, float radius, Vector3 dir, out RaycastHit hit, float maxDistance, int mask)
        {
            hit = default;
            dir = dir.normalized;
            float best = maxDistance;
            foreach (var c in Live())
            {
                if ((mask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds, grown = new Bounds(b.center, b.size + Vector3.one * radius * 2);
                if (!Slab(grown, origin, dir, out float t) || t > best) continue;
                best = t;
                hit = new RaycastHit { point = Vector3.Min(Vector3.Max(origin + dir * t, b.min), b.max), distance = t, collider = c };
            }
            return hit.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Cast(ray.origin, 0, ray.direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => Cast(origin, 0, direction, out hit, maxDistance, layerMask);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => Cast(origin, radius, direction, out hit, maxDistance, layerMask);
    }
}
