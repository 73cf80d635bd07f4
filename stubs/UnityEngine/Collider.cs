// Stand-in for the Unity engine's 3D colliders and Rigidbody: Collider, BoxCollider, SphereCollider, MeshCollider; queries test their world
// bounds, trigger contacts their real shapes through support points (stubs/UnityEngine, physics).
using System;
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

        private bool _enabled = true;

        // A disabled collider leaves its trigger contacts without an exit message, as in Unity.
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (!value)
                {
                    PhysicsTriggers.Drop(this);
                }
            }
        }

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

        // Whether the shape takes part in trigger contacts.
        internal virtual bool HasVolume
        {
            get { return true; }
        }

        // The point of the shape in world space farthest along the direction.
        internal virtual Vector3 Support(Vector3 direction)
        {
            Bounds b = bounds;
            return b.center + Vector3.Scale(b.extents, Sign(direction));
        }

        // The support of a local shape under the collider's transform: the local point farthest along the direction
        // carried back into local space (the transposed matrix), mapped to world space.
        internal Vector3 LocalSupport(Vector3 direction, Func<Vector3, Vector3> localSupport)
        {
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            return toWorld.MultiplyPoint3x4(localSupport(toWorld.transpose.MultiplyVector(direction)));
        }

        internal static Vector3 Sign(Vector3 v)
        {
            return new Vector3(v.x < 0f ? -1f : 1f, v.y < 0f ? -1f : 1f, v.z < 0f ? -1f : 1f);
        }

        internal override void MarkDestroyedByOwner()
        {
            base.MarkDestroyedByOwner();
            PhysicsTriggers.Drop(this);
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

        internal override Vector3 Support(Vector3 direction)
        {
            return LocalSupport(direction, d => center + Vector3.Scale(size * 0.5f, Sign(d)));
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

        // As in Unity, the sphere stays round under the transform's largest scale.
        internal override Vector3 Support(Vector3 direction)
        {
            Vector3 scale = transform.lossyScale;
            float worldRadius = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            return transform.TransformPoint(center) + direction.normalized * worldRadius;
        }
    }

    public class MeshCollider : Collider
    {
        private Mesh _sharedMesh;
        private Vector3[] _hull = new Vector3[0];

        // The vertices are taken when the mesh is assigned, as Unity builds the collider's shape then.
        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set
            {
                _sharedMesh = value;
                _hull = value != null ? value.vertices : new Vector3[0];
            }
        }

        public bool convex { get; set; }

        internal override Bounds LocalBounds
        {
            get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; }
        }

        // A convex mesh is the volume of its vertices' hull; a concave one (a surface) is not a trigger volume here.
        internal override bool HasVolume
        {
            get { return convex && _hull.Length > 0; }
        }

        internal override Vector3 Support(Vector3 direction)
        {
            return LocalSupport(direction, d =>
            {
                Vector3 best = _hull[0];
                foreach (Vector3 vertex in _hull)
                {
                    if (Vector3.Dot(vertex, d) > Vector3.Dot(best, d))
                    {
                        best = vertex;
                    }
                }
                return best;
            });
        }
    }

    // No forces: a body marks its colliders as able to raise trigger messages.
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }
}
