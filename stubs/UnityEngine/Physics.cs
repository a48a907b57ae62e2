// A stand-in for the Unity engine's physics (no engine here), plain: rigid bodies under gravity,
// axis-aligned box colliders, triggers, collisions with the default friction, and raycasts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        internal Vector3 force;

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) velocity += f / mass;
            else force += f;
        }

        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * f, mode);
    }

    /// <summary>An axis-aligned box at its object's position.</summary>
    public class Collider : Behaviour
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        public bool isTrigger;

        /// <summary>
        /// The box ignores the object's rotation and scale, unlike Unity's BoxCollider, which turns
        /// and scales with its transform.
        /// </summary>
        internal Vector3 Min => transform.position + center - size / 2;
        internal Vector3 Max => transform.position + center + size / 2;

        /// <summary>The Rigidbody on its object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        /// <summary>The default physic material's dynamic friction.</summary>
        const float Friction = 0.6f;
        const float Touch = 0.005f;
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders() => Engine.Active().SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToArray();

        /// <summary>The nearest enabled non-trigger collider that the ray enters within the distance; one that holds the start is skipped.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            direction = direction.normalized;
            float best = float.MaxValue;
            // Triggers are skipped here, while Unity's raycast hits triggers by default.
            foreach (var c in Colliders().Where(c => !c.isTrigger))
            {
                Vector3 min = c.Min, max = c.Max;
                bool inside = true, miss = false;
                float enter = 0f, exit = maxDistance;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    inside &= origin[k] > min[k] && origin[k] < max[k];
                    if (Mathf.Abs(direction[k]) < 1e-6f)
                    {
                        miss = origin[k] < min[k] || origin[k] > max[k];
                        continue;
                    }
                    float t1 = (min[k] - origin[k]) / direction[k], t2 = (max[k] - origin[k]) / direction[k];
                    enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                    exit = System.Math.Min(exit, System.Math.Max(t1, t2));
                    miss = enter > exit;
                }
                if (miss || inside || enter >= best) continue;
                best = enter;
                hit = new RaycastHit { point = origin + direction * enter };
            }
            return best < float.MaxValue;
        }

        static Vector3 Velocity(Rigidbody body) => body == null || body.isKinematic ? Vector3.zero : body.velocity;
        static bool Dynamic(Rigidbody body) => body != null && !body.isKinematic;

        /// <summary>One physics step: bodies move, then each overlapping pair is reported and pushed apart.</summary>
        internal static void Step(float dt)
        {
            foreach (var body in Engine.Active().SelectMany(g => g.GetComponents<Rigidbody>()))
            {
                if (!body.isKinematic)
                {
                    if (body.useGravity) body.velocity += gravity * dt;
                    body.velocity += body.force / body.mass * dt;
                    body.velocity *= Mathf.Clamp01(1f - body.drag * dt);
                    body.transform.position += body.velocity * dt;
                }
                body.force = Vector3.zero;
            }

            var colliders = Colliders();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || a.gameObject == b.gameObject) continue;
                    if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                    Vector3 depth = Depth(a, b);
                    float least = System.Math.Min(depth.x, System.Math.Min(depth.y, depth.z));
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (least <= 0f) continue;
                        // Only OnTriggerStay is sent here, on each step while the boxes overlap,
                        // while Unity also sends OnTriggerEnter and OnTriggerExit.
                        Engine.Send(a.gameObject, "OnTriggerStay", b);
                        Engine.Send(b.gameObject, "OnTriggerStay", a);
                        continue;
                    }
                    if (least < -Touch) continue;
                    touching.Add((a, b));
                    var relative = Velocity(ra) - Velocity(rb);
                    if (least > 0f) Separate(a, b, Dynamic(ra) ? ra : null, Dynamic(rb) ? rb : null, depth);
                    if (contacts.Contains((a, b))) continue;
                    // Only OnCollisionEnter is sent here, once when a pair starts to touch, while
                    // Unity also sends OnCollisionStay and OnCollisionExit. Unity also sends
                    // nothing for a pair with no non-kinematic body, but this stub still reports
                    // such a pair.
                    Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = relative });
                    Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = -relative });
                }
            contacts = touching;
        }

        static Vector3 Depth(Collider a, Collider b)
        {
            Vector3 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max, d = default;
            for (int k = 0; k < 3; k++) d[k] = System.Math.Min(aMax[k], bMax[k]) - System.Math.Max(aMin[k], bMin[k]);
            return d;
        }

        /// <summary>Pushes the non-kinematic bodies out along the shallowest axis; each loses its velocity into the other.</summary>
        static void Separate(Collider a, Collider b, Rigidbody ra, Rigidbody rb, Vector3 depth)
        {
            if (ra == null && rb == null) return;
            int k = depth.x < depth.y ? (depth.x < depth.z ? 0 : 2) : (depth.y < depth.z ? 1 : 2);
            float away = (a.Min[k] + a.Max[k]) < (b.Min[k] + b.Max[k]) ? -1f : 1f;
            // Two moving bodies split the overlap evenly whatever their masses, and each only
            // loses its velocity toward the other, while in Unity's solver mass weighs in and
            // momentum passes between them.
            float share = ra != null && rb != null ? 0.5f : 1f;
            if (ra != null) Push(ra, k, away, depth[k] * share);
            if (rb != null) Push(rb, k, -away, depth[k] * share);
        }

        static void Push(Rigidbody body, int k, float away, float distance)
        {
            var p = body.transform.position;
            p[k] += away * distance;
            body.transform.position = p;
            var v = body.velocity;
            if (v[k] * away >= 0f) return;
            float lost = Mathf.Abs(v[k]);
            v[k] = 0f;
            float slide = v.magnitude;
            body.velocity = slide > 0f ? v * (System.Math.Max(0f, slide - Friction * lost) / slide) : v;
        }
    }
}
