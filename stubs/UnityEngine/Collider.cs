// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (Unity 4): shapes as world bounds.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>
        /// Computed from the shape even when the collider is disabled; Unity documents an empty box
        /// for a disabled collider or game object.
        /// </summary>
        public Bounds bounds { get { return Engine.WorldBounds(transform, LocalBounds()); } }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        internal virtual void Fit(Mesh mesh)
        {
        }

        internal override void OnAttach()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                Fit(filter.sharedMesh);
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Physics.Hit(this, ray, distance, out hitInfo);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds() { return new Bounds(center, size); }

        internal override void Fit(Mesh mesh)
        {
            center = mesh.bounds.center;
            size = mesh.bounds.size;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * (2f * radius)); }

        internal override void Fit(Mesh mesh)
        {
            Vector3 e = mesh.bounds.extents;
            center = mesh.bounds.center;
            radius = Mathf.Max(e.x, Mathf.Max(e.y, e.z));
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * (2f * radius);
            size[direction] = Mathf.Max(height, 2f * radius);
            return new Bounds(center, size);
        }

        internal override void Fit(Mesh mesh)
        {
            Vector3 e = mesh.bounds.extents;
            center = mesh.bounds.center;
            height = 2f * e[direction];
            radius = Mathf.Max(e[(direction + 1) % 3], e[(direction + 2) % 3]);
        }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds(); }

        internal override void Fit(Mesh mesh)
        {
            sharedMesh = mesh;
        }
    }
}
