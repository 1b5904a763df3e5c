// Stand-in for the Unity engine's physics (Rigidbody, Collider, BoxCollider, Collision, Physics, LayerMask),
// done plainly: dynamic bodies fall under gravity, box colliders that newly overlap get OnTriggerEnter or
// OnCollisionEnter, and a body meeting a solid collider with no dynamic body of its own rests on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;
        public bool detectCollisions = true;

        internal bool Dynamic { get { return !isKinematic; } }

        /// <summary>
        /// Velocity changes at once, using the frame's Time.deltaTime. Unity instead gathers the
        /// force and applies it at the next physics step over the fixed time step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float dt = Time.deltaTime;
            switch (mode) {
                case ForceMode.Force: velocity += force / mass * dt; break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The result is the axis-aligned box enclosing the eight transformed corners, so a rotated
        /// box collides as that larger box. Unity tests the oriented box itself.
        /// </summary>
        internal override Bounds WorldBounds {
            get {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++) {
                    var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    Vector3 p = transform.TransformPoint(center + Vector3.Scale(corner, size));
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public struct ContactPoint { public Vector3 point; public Vector3 normal; }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<long> ignored = new HashSet<long>();
        static HashSet<long> contacts = new HashSet<long>();

        static long Key(int a, int b) { return (long)Math.Min(a, b) << 32 | (uint)Math.Max(a, b); }

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) { ignored.Add(Key(layer1, layer2)); } else { ignored.Remove(Key(layer1, layer2)); }
        }

        internal static void Reset() { ignored.Clear(); contacts.Clear(); gravity = new Vector3(0, -9.81f, 0); }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;
        }

        internal static void Step(float dt)
        {
            var live = Engine.LiveObjects().Where(g => g.activeInHierarchy).ToList();
            foreach (var rb in live.Select(g => g.GetComponent<Rigidbody>()).Where(rb => rb != null && rb.Dynamic)) {
                // Gravity and motion here use the frame's dt passed to Step, whereas Unity
                // integrates on its fixed time step.
                if (rb.useGravity) { rb.velocity += gravity * dt; }
                rb.transform.position += rb.velocity * dt;
            }

            var colliders = live.SelectMany(g => g.GetComponents<Collider>())
                .Where(c => c.enabled && (c.attachedRigidbody == null || c.attachedRigidbody.detectCollisions)).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var current = new HashSet<long>();
            var entered = new List<Tuple<Collider, Collider, Vector3>>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (a.gameObject == b.gameObject || ra != null && ra == rb || ignored.Contains(Key(a.gameObject.layer, b.gameObject.layer))) { continue; }
                    if (trigger ? ra == null && rb == null : !(ra != null && ra.Dynamic) && !(rb != null && rb.Dynamic)) { continue; }
                    Bounds ba = a.WorldBounds, bb = b.WorldBounds;
                    if (!Overlap(ba, bb)) { continue; }
                    long key = Key(a.id, b.id);
                    current.Add(key);
                    Vector3 min = new Vector3(Math.Max(ba.min.x, bb.min.x), Math.Max(ba.min.y, bb.min.y), Math.Max(ba.min.z, bb.min.z));
                    Vector3 max = new Vector3(Math.Min(ba.max.x, bb.max.x), Math.Min(ba.max.y, bb.max.y), Math.Min(ba.max.z, bb.max.z));
                    if (!contacts.Contains(key)) { entered.Add(Tuple.Create(a, b, (min + max) / 2)); }
                    if (trigger) { continue; }
                    if (ra != null && ra.Dynamic && !(rb != null && rb.Dynamic)) { Rest(ra, ba, bb); }
                    else if (rb != null && rb.Dynamic && !(ra != null && ra.Dynamic)) { Rest(rb, bb, ba); }
                }
            }
            contacts = current;

            // Only enter messages are sent here. Unity also sends OnCollisionStay,
            // OnCollisionExit, OnTriggerStay and OnTriggerExit.
            foreach (var e in entered) {
                if (e.Item1.isTrigger || e.Item2.isTrigger) {
                    Tell(e.Item1, "OnTriggerEnter", e.Item2);
                    Tell(e.Item2, "OnTriggerEnter", e.Item1);
                } else {
                    // The single contact point is the centre of the two bounds' overlap, and its
                    // normal is left at zero. Unity reports real contact points with surface
                    // normals.
                    Tell(e.Item1, "OnCollisionEnter", new Collision { collider = e.Item2, contacts = new[] { new ContactPoint { point = e.Item3 } } });
                    Tell(e.Item2, "OnCollisionEnter", new Collision { collider = e.Item1, contacts = new[] { new ContactPoint { point = e.Item3 } } });
                }
            }
        }

        // Pushes the body out of the solid box along the shallower axis and stops it moving into it.
        static void Rest(Rigidbody body, Bounds mine, Bounds solid)
        {
            // Only x and y overlaps are pushed out, with no bounce or friction. Unity's solver
            // separates bodies in all three axes and applies physic materials.
            float dx = Math.Min(mine.max.x - solid.min.x, solid.max.x - mine.min.x);
            float dy = Math.Min(mine.max.y - solid.min.y, solid.max.y - mine.min.y);
            Vector3 v = body.velocity;
            if (dy <= dx) {
                float sign = mine.center.y > solid.center.y ? 1 : -1;
                body.transform.position += new Vector3(0, sign * dy, 0);
                if (v.y * sign < 0) { v.y = 0; }
            } else {
                float sign = mine.center.x > solid.center.x ? 1 : -1;
                body.transform.position += new Vector3(sign * dx, 0, 0);
                if (v.x * sign < 0) { v.x = 0; }
            }
            body.velocity = v;
        }

        static void Tell(Collider target, string message, object arg)
        {
            var objects = new List<GameObject> { target.gameObject };
            Rigidbody rb = target.attachedRigidbody;
            if (rb != null && rb.gameObject != target.gameObject) { objects.Add(rb.gameObject); }
            foreach (var c in objects.SelectMany(g => g.components.ToList())) { Engine.Send(c, message, arg); }
        }
    }
}
