// Stand-in for UnityEngine.Physics and RaycastHit (Unity 4): rays against the world bounds of enabled colliders of active objects.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider _collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return _collider; } }
        public Transform transform { get { return _collider != null ? _collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return Raycast(ray, out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (GameObject go in Engine.objects)
            {
                if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components)
                {
                    Collider collider = c as Collider;
                    RaycastHit hit;
                    if (collider != null && !collider._destroyed && collider.enabled && Hit(collider, ray, distance, out hit) && (!found || hit.distance < hitInfo.distance))
                    {
                        hitInfo = hit;
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Tests the ray against the collider's axis-aligned world bounds, so spheres, capsules,
        /// meshes and rotated boxes are hit at their enclosing box with a box-face normal, not at
        /// their true surface as in Unity.
        /// </summary>
        internal static bool Hit(Collider collider, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Bounds b = collider.bounds;
            Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > tmin)
                {
                    tmin = Mathf.Min(t1, t2);
                    axis = i;
                }
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                if (tmin > tmax)
                {
                    return false;
                }
            }
            if (axis < 0 || tmin < 0f || tmin > maxDistance)
            {
                return false;
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            hit._collider = collider;
            hit.distance = tmin;
            hit.point = ray.GetPoint(tmin);
            hit.normal = normal;
            return true;
        }
    }
}
