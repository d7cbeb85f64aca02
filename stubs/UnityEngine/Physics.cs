// Stand-in for the Unity engine: plain physics (no gravity, no collision response) and navigation
// where all ground is NavMesh and agents walk straight to their destination.
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public bool isKinematic;
        public bool freezeRotation;
        public float mass = 1f;
        /// <summary>
        /// This is just the object's position, whereas Unity adds the body's centre-of-mass offset,
        /// which is worked out from its colliders unless set.
        /// </summary>
        public Vector3 worldCenterOfMass => transform.position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            linearVelocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.deltaTime;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return Vector3.Distance(sa.bounds.center, sb.bounds.center) < sa.radius + sb.radius;
            if (b is SphereCollider) (a, b) = (b, a);
            if (a is SphereCollider s)
                return Vector3.Distance(b.bounds.ClosestPoint(s.bounds.center), s.bounds.center) < s.radius;
            return a.bounds.Intersects(b.bounds);
        }

        // Distance along the ray to the surface, or -1; a ray starting inside hits nothing.
        internal float Hit(Vector3 o, Vector3 d)
        {
            if (this is SphereCollider s)
            {
                var oc = o - bounds.center;
                float bq = Vector3.Dot(oc, d), cq = oc.sqrMagnitude - s.radius * s.radius, disc = bq * bq - cq;
                if (cq <= 0 || disc < 0) return -1;
                float t = -bq - System.MathF.Sqrt(disc);
                return t >= 0 ? t : -1;
            }
            Vector3 min = bounds.min, max = bounds.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Mathf.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return -1; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            return tmin <= tmax && tmin > 0 ? tmin : -1;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public override Bounds bounds => new Bounds(transform.position + center, size);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public override Bounds bounds => new Bounds(transform.position + center, Vector3.one * (2 * radius));
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        // Unity gives zero for box and sphere colliders.
        public Vector2 textureCoord;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal) =>
            Raycast(origin, direction, out _, maxDistance, layerMask, query);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            var d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Engine.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                         .SelectMany(g => g.components).OfType<Collider>())
            {
                if (c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                float t = c.Hit(origin, d);
                if (t < 0 || t > best) continue;
                best = t;
                found = true;
                hitInfo = new RaycastHit { collider = c, point = origin + d * t, distance = t };
            }
            return found;
        }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // All ground is NavMesh, so the point itself is on it.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updateRotation = true;
        public bool updatePosition = true;
        public bool isStopped;
        private Vector3? destination;

        public Vector3 velocity { get; private set; }
        public bool hasPath => destination.HasValue;
        /// <summary>
        /// Always false, since the stub takes a destination as a ready path at once, while Unity
        /// can report true for a while after SetDestination while it computes the path.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        public float remainingDistance => destination.HasValue ? Vector3.Distance(destination.Value, transform.position) : 0f;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        public void ResetPath()
        {
            destination = null;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }

        // Walks straight toward the destination.
        internal void Advance(float dt)
        {
            velocity = Vector3.zero;
            if (!enabled || !gameObject.activeInHierarchy || isStopped || !destination.HasValue || dt <= 0) return;
            var to = destination.Value - transform.position;
            float left = to.magnitude - stoppingDistance;
            if (left <= 0.001f) return;
            velocity = to.normalized * speed;
            if (updatePosition) transform.position += to.normalized * Mathf.Min(speed * dt, left);
        }
    }
}
