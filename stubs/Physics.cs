// Stand-in for Unity's physics (Rigidbody, colliders, contacts and queries): a plain replacement
// written from the scripts' own calls, not Unity's code. No gravity, bodies keep their height, a
// fixed floor friction brings them to rest, colliders are spheres round their object's position,
// and contacts are reported without pushing bodies apart.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Acceleration, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;

        // Mass 1: an impulse adds the force itself, an acceleration the force times deltaTime.
        public void AddForce(Vector3 force, ForceMode mode)
            => velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
    }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual float Radius => 0f;

        /// <summary>
        /// Unity's bounds for a sphere collider take in its center offset and the object's scale.
        /// Here the box is always a cube of half-side Radius round the object's position, and a
        /// plain Collider with Radius 0 gives the position itself.
        /// </summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Vector3 c = transform.position;
            float r = Radius;
            return new Vector3(Mathf.Clamp(position.x, c.x - r, c.x + r), Mathf.Clamp(position.y, c.y - r, c.y + r), Mathf.Clamp(position.z, c.z - r, c.z + r));
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Radius => radius;
    }

    public class Collision
    {
        internal Collision(Collider collider, Vector3 relativeVelocity)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject => collider.gameObject;
    }

    /// <summary>
    /// Only the collider is filled in. Unity's RaycastHit also gives point, normal and distance,
    /// and the distance the sweep works out is not kept.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.GetComponent<Rigidbody>();
    }

    public static class Physics
    {
        /// <summary>Velocity lost per second, as a share of the velocity.</summary>
        const float Friction = 2f;

        static readonly HashSet<(Collider, Collider)> s_Ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => Scene.Active().SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();

        static bool Moving(Collider collider)
        {
            var body = collider.GetComponent<Rigidbody>();
            return body != null && !body.isKinematic;
        }

        static Vector3 Velocity(Collider collider) => Moving(collider) ? collider.GetComponent<Rigidbody>().velocity : Vector3.zero;

        public static Collider[] OverlapSphere(Vector3 position, float radius)
            => Colliders().Where(c => (c.transform.position - position).magnitude <= radius + c.Radius).ToArray();

        // Where along the sweep each collider is first met: 0 for one touched at the start.
        static IEnumerable<(RaycastHit hit, float distance)> Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            foreach (var collider in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                Vector3 toCenter = collider.transform.position - origin;
                float reach = radius + collider.Radius;
                float along = Vector3.Dot(toCenter, direction);
                float square = along * along - (Vector3.Dot(toCenter, toCenter) - reach * reach);
                float distance = toCenter.magnitude <= reach ? 0f : along - (float)System.Math.Sqrt(System.Math.Max(0, square));
                if (square >= 0 && distance >= 0 && distance <= maxDistance)
                    yield return (new RaycastHit { collider = collider }, distance);
            }
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Sweep(origin, radius, direction, maxDistance, layerMask).Where(h => h.distance > 0).OrderBy(h => h.distance).ToList();
            hitInfo = hits.FirstOrDefault().hit;
            return hits.Count > 0;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
            => Sweep(origin, radius, direction, maxDistance, layerMask).Select(h => h.hit).ToArray();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
                s_Ignored.Add((collider1, collider2));
            else
                s_Ignored.Remove((collider1, collider2));
        }

        internal static void Step(float deltaTime)
        {
            foreach (var body in Scene.Active().SelectMany(g => g.GetComponents<Rigidbody>()).Where(b => !b.isKinematic))
            {
                Vector3 velocity = body.velocity;
                velocity.y = 0f;
                body.transform.position += velocity * deltaTime;
                velocity *= Mathf.Max(0f, 1f - Friction * deltaTime);
                body.velocity = velocity.magnitude < 0.005f ? Vector3.zero : velocity;
            }

            // A contact begins when two colliders start to overlap, one of them on a moving body.
            var colliders = Colliders();
            var touching = new HashSet<(Collider, Collider)>();
            var begun = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(Moving(a) || Moving(b)) || s_Ignored.Contains((a, b)) || s_Ignored.Contains((b, a)))
                        continue;
                    if ((a.transform.position - b.transform.position).magnitude > a.Radius + b.Radius)
                        continue;
                    touching.Add((a, b));
                    if (!s_Touching.Contains((a, b)))
                        begun.Add((a, b));
                }
            s_Touching = touching;

            // Only OnCollisionEnter is sent, once per pair as contact begins. Unity also sends
            // OnCollisionStay while two colliders touch and OnCollisionExit when they part;
            // neither happens here.
            foreach (var (a, b) in begun)
            {
                Vector3 relative = Velocity(a) - Velocity(b);
                Scene.SendAll(a.gameObject, "OnCollisionEnter", new Collision(b, relative));
                Scene.SendAll(b.gameObject, "OnCollisionEnter", new Collision(a, -relative));
            }
        }

        internal static void Clear()
        {
            s_Ignored.Clear();
            s_Touching.Clear();
        }
    }
}
