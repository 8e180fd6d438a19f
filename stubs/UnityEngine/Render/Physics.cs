// Stand-in for the Unity engine (UnityEngine.Collider, BoxCollider, Physics, RaycastHit, Collider2D, BoxCollider2D, Physics2D,
// RaycastHit2D): colliders hold their values; there is no physics world: a ray meets the enabled boxes on active objects
// (Physics.Raycast the nearest), and a 2D raycast with no direction finds the 2D boxes under its point.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // The distance along the ray to where it enters the box (in the object's own space, scaled and turned with it), or -1.
        internal float Intersect(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center, d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(size[i]) / 2f;
                if (Mathf.Abs(d[i]) < 1e-6f)
                {
                    if (Mathf.Abs(o[i]) > half) return -1f;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            // A ray that starts inside the box does not meet it, as in the engine.
            if (far < near || near < 0f) return -1f;
            return Vector3.Distance(ray.origin, transform.TransformPoint(o + d * near + center));
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new System.Collections.Generic.List<RaycastHit>();
            foreach (GameObject go in EngineHost.LiveObjects())
                if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                    foreach (Component c in go._components)
                        if (c is BoxCollider box && box.enabled && box.Intersect(ray) is float distance && distance >= 0f && distance <= maxDistance)
                            hits.Add(new RaycastHit { collider = box, distance = distance, point = ray.origin + ray.direction * distance });
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            foreach (RaycastHit hit in RaycastAll(ray, maxDistance, layerMask))
                if (hitInfo.collider == null || hit.distance < hitInfo.distance) hitInfo = hit;
            return hitInfo.collider != null;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        internal virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        // The box lies in the object's own XY plane, so the point is taken there.
        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x - offset.x) <= size.x / 2f && Mathf.Abs(local.y - offset.y) <= size.y / 2f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            var hits = new System.Collections.Generic.List<RaycastHit2D>();
            if (direction == Vector2.zero)
                foreach (Behaviour b in EngineHost._behaviours)
                    if (b is Collider2D c && c.isActiveAndEnabled && c.OverlapPoint(origin)) hits.Add(new RaycastHit2D { collider = c });
            return hits.ToArray();
        }
    }
}
