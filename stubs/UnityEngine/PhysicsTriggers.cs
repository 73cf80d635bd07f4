// Stand-in for the Unity engine's trigger contacts: after each fixed step, OnTriggerEnter/OnTriggerExit to both objects of each pair of
// colliders that starts or stops overlapping (stubs/UnityEngine, physics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsTriggers
    {
        private static Dictionary<long, Collider[]> s_contacts = new Dictionary<long, Collider[]>();

        // An object's hash is its instance id.
        private static long Key(Collider a, Collider b)
        {
            return ((long)a.GetHashCode() << 32) | (uint)b.GetHashCode();
        }

        /// <summary>A disabled, deactivated or destroyed collider leaves its contacts without an exit message.</summary>
        internal static void Drop(Collider collider)
        {
            foreach (KeyValuePair<long, Collider[]> contact in new List<KeyValuePair<long, Collider[]>>(s_contacts))
            {
                if (ReferenceEquals(contact.Value[0], collider) || ReferenceEquals(contact.Value[1], collider))
                {
                    s_contacts.Remove(contact.Key);
                }
            }
        }

        /// <summary>Pairs of active, enabled colliders, at least one a trigger and one with a Rigidbody (kinematic counts), overlapping
        /// on their shapes; the messages go out once every pair is known.</summary>
        internal static void Step()
        {
            List<Collider> colliders = Collider.ActiveColliders().FindAll(c => c.HasVolume);
            List<Rigidbody> bodies = colliders.ConvertAll(c => c.GetComponentInParent<Rigidbody>());
            Dictionary<long, Collider[]> previous = s_contacts;
            s_contacts = new Dictionary<long, Collider[]>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && Overlap(a, b))
                    {
                        s_contacts[Key(a, b)] = new[] { a, b };
                    }
                }
            }
            foreach (KeyValuePair<long, Collider[]> contact in previous)
            {
                if (!s_contacts.ContainsKey(contact.Key))
                {
                    Send("OnTriggerExit", contact.Value);
                }
            }
            foreach (KeyValuePair<long, Collider[]> contact in new List<KeyValuePair<long, Collider[]>>(s_contacts))
            {
                if (!previous.ContainsKey(contact.Key))
                {
                    Send("OnTriggerEnter", contact.Value);
                }
            }
        }

        private static void Send(string message, Collider[] pair)
        {
            // A collider switched off by an earlier message of this step has dropped out.
            if (pair[0].IsActive && pair[1].IsActive)
            {
                pair[0].gameObject.SendMessage(message, pair[1], SendMessageOptions.DontRequireReceiver);
                pair[1].gameObject.SendMessage(message, pair[0], SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>GJK: the shapes overlap (touching counts) when their Minkowski difference holds the origin.</summary>
        internal static bool Overlap(Collider a, Collider b)
        {
            Vector3 direction = a.bounds.center - b.bounds.center;
            if (direction.sqrMagnitude < 1e-12f)
            {
                direction = Vector3.right;
            }
            var simplex = new List<Vector3> { a.Support(direction) - b.Support(-direction) };
            direction = -simplex[0];
            for (int i = 0; i < 64; i++)
            {
                if (direction.sqrMagnitude < 1e-12f)
                {
                    return true;
                }
                Vector3 point = a.Support(direction) - b.Support(-direction);
                if (Vector3.Dot(point, direction) < 0f)
                {
                    return false;
                }
                simplex.Insert(0, point);
                if (NearestFeature(simplex, ref direction))
                {
                    return true;
                }
            }
            return true;
        }

        // The squared distance from the simplex below which the origin counts as on it: float rounding at the simplex's scale.
        private static float Rounding(List<Vector3> s)
        {
            float scale = 0f;
            foreach (Vector3 v in s)
            {
                scale = Math.Max(scale, v.sqrMagnitude);
            }
            return 1e-10f * scale;
        }

        // Keeps the part of the simplex (newest point first) nearest the origin and points the direction from it to the origin;
        // true when a tetrahedron holds the origin.
        private static bool NearestFeature(List<Vector3> s, ref Vector3 direction)
        {
            Vector3 a = s[0], ao = -a;
            if (s.Count == 2)
            {
                Vector3 ab = s[1] - a, normal = Vector3.Cross(ab, ao);
                if (Vector3.Dot(ab, ao) > 0f)
                {
                    // The origin on the segment (within rounding): the shapes touch.
                    direction = Vector3.Cross(normal, ab);
                    return normal.sqrMagnitude <= Rounding(s) * ab.sqrMagnitude;
                }
                s.RemoveAt(1);
                direction = ao;
                return false;
            }
            if (s.Count == 3)
            {
                Vector3 ab = s[1] - a, ac = s[2] - a, abc = Vector3.Cross(ab, ac);
                // Outside edge ac: that edge, or else edge ab or the point a.
                if (Vector3.Dot(Vector3.Cross(abc, ac), ao) > 0f)
                {
                    s.RemoveAt(Vector3.Dot(ac, ao) > 0f ? 1 : 2);
                    return NearestFeature(s, ref direction);
                }
                if (Vector3.Dot(Vector3.Cross(ab, abc), ao) > 0f)
                {
                    s.RemoveAt(2);
                    return NearestFeature(s, ref direction);
                }
                float above = Vector3.Dot(abc, ao);
                if (above > 0f)
                {
                    direction = abc;
                }
                else
                {
                    s.Reverse(1, 2);
                    direction = -abc;
                }
                // The origin in the triangle (within rounding): the shapes touch.
                return above * above <= Rounding(s) * abc.sqrMagnitude;
            }
            Vector3 b = s[1], c = s[2], d = s[3];
            Vector3[][] faces = { new[] { a, b, c }, new[] { a, c, d }, new[] { a, d, b } };
            foreach (Vector3[] face in faces)
            {
                if (Vector3.Dot(Vector3.Cross(face[1] - a, face[2] - a), ao) > 0f)
                {
                    s.Clear();
                    s.AddRange(face);
                    return NearestFeature(s, ref direction);
                }
            }
            return true;
        }
    }
}
