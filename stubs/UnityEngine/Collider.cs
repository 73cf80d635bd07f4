// Stand-in for the Unity engine's 3D colliders: Collider, BoxCollider, SphereCollider, MeshCollider; shapes are tested through their world bounds (stubs/UnityEngine, physics).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private static readonly List<Collider> s_colliders = new List<Collider>();

        public Collider()
        {
            s_colliders.Add(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The axis-aligned world box around the collider.
        public Bounds bounds
        {
            get { return LocalBounds.Transformed(transform.localToWorldMatrix); }
        }

        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }

        internal bool IsActive
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        internal static List<Collider> ActiveColliders()
        {
            s_colliders.RemoveAll(c => c == null);
            List<Collider> result = new List<Collider>();
            foreach (Collider collider in s_colliders)
            {
                if (collider.IsActive)
                {
                    result.Add(collider);
                }
            }
            return result;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds
        {
            get { return new Bounds(center, size); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBounds
        {
            get { return new Bounds(center, Vector3.one * (radius * 2f)); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override Bounds LocalBounds
        {
            get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; }
        }
    }
}
