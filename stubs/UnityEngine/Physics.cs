// Stand-in for the Unity engine's Physics queries and RaycastHit: tested against the world bounds of the active colliders; no simulation (stubs/UnityEngine, physics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Answers physics queries straight from the colliders' world bounds, with no simulation.
    /// Candidates filters the active colliders by layer mask and trigger setting. CastAll gathers
    /// ray hits sorted by distance, which the Raycast overloads, RaycastAll and RaycastNonAlloc
    /// trim to what they return. CheckSphere and OverlapCapsuleNonAlloc compare squared distances
    /// to each box.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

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
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = CastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal).ToArray();
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = CastAll(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                // This measures to the collider's box, so a sphere can count as touching the empty
                // corners of a sphere or capsule collider's bounds, where Unity would report no
                // overlap.
                if (collider.bounds.SqrDistance(position) <= radius * radius)
                {
                    return true;
                }
            }
            return false;
        }

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (SqrDistanceToSegment(collider.bounds, point0, point1) <= radius * radius)
                {
                    results[count++] = collider;
                }
            }
            return count;
        }

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider collider in Collider.ActiveColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && !hitTriggers))
                {
                    continue;
                }
                yield return collider;
            }
        }

        // Hits sorted by distance; as in Unity, a collider around the ray's origin is not hit.
        private static List<RaycastHit> CastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                // Unlike Unity, which tests a collider's real shape, each collider here is its
                // world axis-aligned box. A sphere, a capsule or a rotated box can therefore be
                // hit where its box has no real surface, and FaceNormal returns a box-face normal.
                Bounds bounds = collider.bounds;
                float distance;
                if (bounds.Contains(ray.origin) || !bounds.IntersectRay(ray, out distance) || distance > maxDistance)
                {
                    continue;
                }
                Vector3 point = ray.GetPoint(distance);
                RaycastHit hit = new RaycastHit { point = point, normal = FaceNormal(bounds, point), distance = distance };
                hit._collider = collider;
                hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // The outward normal of the box face the point lies on.
        private static Vector3 FaceNormal(Bounds bounds, Vector3 point)
        {
            Vector3 local = point - bounds.center;
            Vector3 extents = bounds.extents;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float ratio = extents[i] > 0f ? Math.Abs(local[i]) / extents[i] : float.PositiveInfinity;
                if (ratio > best)
                {
                    best = ratio;
                    axis = i;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = local[axis] >= 0f ? 1f : -1f;
            return normal;
        }

        // The distance from a box to a segment is convex along the segment, so a ternary search finds its minimum.
        private static float SqrDistanceToSegment(Bounds bounds, Vector3 a, Vector3 b)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (bounds.SqrDistance(Vector3.LerpUnclamped(a, b, m1)) <= bounds.SqrDistance(Vector3.LerpUnclamped(a, b, m2)))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            return bounds.SqrDistance(Vector3.LerpUnclamped(a, b, (lo + hi) / 2f));
        }
    }
}
