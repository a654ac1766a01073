// Stand-in for the Unity engine (not the engine itself): plain physics with axis-aligned boxes,
// gravity, impulses, trigger and collision messages, and ray casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only two modes here; Unity's ForceMode also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1;

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Force mode scales by Time.deltaTime at the moment of the call and changes velocity
            // at once, where Unity applies an added force during its fixed physics step.
            velocity += mode == ForceMode.Impulse ? force / mass : force * Time.deltaTime / mass;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal abstract Bounds WorldBounds();

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body) return body;
                }
                return null;
            }
        }

        // What a hit reports: the body the collider belongs to, else the collider's own object.
        internal Transform hitTransform => attachedRigidbody ? attachedRigidbody.transform : transform;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box ignores rotation and stays axis-aligned in world space, unlike Unity's
        /// BoxCollider, which turns with its transform.
        /// </summary>
        internal override Bounds WorldBounds()
        {
            Vector3 s = Vector3.Scale(transform.lossyScale, size);
            return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class Collision
    {
        public readonly Collider collider;
        internal Collision(Collider collider) { this.collider = collider; }
        public Transform transform => collider.hitTransform;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider.hitTransform;
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is fixed here, where Unity's Physics.gravity can be set.
        /// </summary>
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        static List<Collider> Colliders() => Engine.Live<Collider>().FindAll(c => c.enabled && !c.destroyed);

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Engine.Live<Rigidbody>())
                if (!body.isKinematic)
                {
                    if (body.useGravity) body.velocity += gravity * dt;
                    body.transform.position += body.velocity * dt;
                }

            List<Collider> colliders = Colliders();
            var bounds = colliders.ConvertAll(c => c.WorldBounds());
            var bodies = colliders.ConvertAll(c => c.attachedRigidbody);
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((!bodies[i] && !bodies[j]) || bodies[i] == bodies[j] || !Overlap(bounds[i], bounds[j])) continue;
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (!trigger) PushOut(bodies[i], bounds[i], bodies[j], bounds[j]);
                    now[(colliders[i], colliders[j])] = trigger;
                }

            var before = contacts;
            contacts = now;
            // Triggers only get enter and exit, and collisions only enter and stay; Unity also
            // sends OnTriggerStay and OnCollisionExit.
            foreach (var pair in before)
                if (pair.Value && (!now.TryGetValue(pair.Key, out bool t) || !t))
                    Tell(pair.Key, "OnTriggerExit", true);
            foreach (var pair in now)
            {
                bool known = before.TryGetValue(pair.Key, out bool was) && was == pair.Value;
                if (pair.Value) { if (!known) Tell(pair.Key, "OnTriggerEnter", true); }
                else Tell(pair.Key, known ? "OnCollisionStay" : "OnCollisionEnter", false);
            }
        }

        static void Tell((Collider a, Collider b) pair, string message, bool trigger)
        {
            if (!pair.a || !pair.b) return;
            if (pair.a.gameObject.activeInHierarchy)
                Engine.SendAll(pair.a.gameObject, message, trigger ? pair.b : (object)new Collision(pair.b));
            if (pair.b && pair.b.gameObject.activeInHierarchy && pair.a)
                Engine.SendAll(pair.b.gameObject, message, trigger ? pair.a : (object)new Collision(pair.a));
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        // A moving body is pushed out of a solid one that doesn't move, along the shallowest axis.
        static void PushOut(Rigidbody a, Bounds ab, Rigidbody b, Bounds bb)
        {
            bool aMoves = a && !a.isKinematic, bMoves = b && !b.isKinematic;
            // Two non-kinematic bodies pass through each other here, while Unity pushes them
            // apart.
            if (aMoves == bMoves) return;
            Rigidbody body = aMoves ? a : b;
            Bounds mine = aMoves ? ab : bb, other = aMoves ? bb : ab;
            float[] depth = new float[3];
            int axis = 0;
            for (int k = 0; k < 3; k++)
            {
                depth[k] = Math.Min(Get(mine.max, k), Get(other.max, k)) - Math.Max(Get(mine.min, k), Get(other.min, k));
                if (depth[k] < depth[axis]) axis = k;
            }
            float sign = Get(mine.center, axis) >= Get(other.center, axis) ? 1 : -1;
            Vector3 shift = Vector3.zero, v = body.velocity;
            Set(ref shift, axis, sign * depth[axis]);
            body.transform.position += shift;
            if (Get(v, axis) * sign < 0) Set(ref v, axis, 0);
            body.velocity = v;
        }

        static float Get(Vector3 v, int k) => k == 0 ? v.x : k == 1 ? v.y : v.z;

        static void Set(ref Vector3 v, int k, float value)
        {
            if (k == 0) v.x = value; else if (k == 1) v.y = value; else v.z = value;
        }

        /// <summary>The nearest collider on the ray, leaving out one that holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                Bounds b = c.WorldBounds();
                float near = 0, far = float.MaxValue;
                bool inside = true, miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    float o = Get(origin, k), d = Get(dir, k), lo = Get(b.min, k), hi = Get(b.max, k);
                    if (o <= lo || o >= hi) inside = false;
                    if (Math.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (inside || miss || near > best) continue;
                best = near;
                found = true;
                hitInfo = new RaycastHit { collider = c };
            }
            return found;
        }
    }
}
