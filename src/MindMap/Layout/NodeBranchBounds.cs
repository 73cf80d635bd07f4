/*
 * Describes a box by its centre and size, with matrices for moving between world and local space.
 * CreatePlanes builds the box's six faces as planes whose normals point inward, so a point inside
 * the box is on the positive side of all six.
 */
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeBranchBounds
    {
        public Vector3 LocalPosition;
        public Vector3 Size;
        public Matrix4x4 WorldToLocal;
        public Matrix4x4 LocalToWorld;
        public Plane[] BoundsPlanesLocal;

        public void CreatePlanes()
        {
            // Each plane passes through one face of the box. With LocalPosition at the origin and
            // Size.x = 4, the first plane has normal +x and passes through x = −2. Must be called
            // again after LocalPosition or Size change.
            BoundsPlanesLocal = new[] {
                new Plane(Vector3.right, LocalPosition + new Vector3(-Size.x / 2, 0, 0)),
                new Plane(Vector3.left, LocalPosition + new Vector3(Size.x / 2, 0, 0)),
                new Plane(Vector3.up, LocalPosition + new Vector3(0, -Size.y / 2, 0)),
                new Plane(Vector3.down, LocalPosition + new Vector3(0, Size.y / 2, 0)),
                new Plane(Vector3.forward, LocalPosition + new Vector3(0, 0, -Size.z / 2)),
                new Plane(Vector3.back, LocalPosition + new Vector3(0, 0, Size.z / 2))
            };
        }
    }
}
