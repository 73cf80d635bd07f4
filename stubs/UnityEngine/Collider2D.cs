// Stand-in for the Unity engine's 2D colliders: Collider2D and BoxCollider2D (stubs/UnityEngine, physics).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        // True when the world point lies inside the collider's shape in its own plane.
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled)
            {
                return false;
            }
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocalPoint(new Vector2(local.x, local.y) - offset);
        }

        // A bare Collider2D has no shape.
        internal virtual bool ContainsLocalPoint(Vector2 point)
        {
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool ContainsLocalPoint(Vector2 point)
        {
            return point.x >= -size.x / 2f && point.x <= size.x / 2f && point.y >= -size.y / 2f && point.y <= size.y / 2f;
        }
    }
}
