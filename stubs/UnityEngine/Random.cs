// Stand-in for the Unity engine's Random, seeded from the clock (stubs/UnityEngine, math).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Random also has state, ColorHSV and rotationUniform, and this stub has none of them.
    /// </summary>
    public static class Random
    {
        private static readonly object s_lock = new object();
        private static System.Random s_random = new System.Random(Environment.TickCount);

        public static void InitState(int seed)
        {
            lock (s_lock)
            {
                s_random = new System.Random(seed);
            }
        }

        private static double NextDouble()
        {
            lock (s_lock)
            {
                return s_random.NextDouble();
            }
        }

        // Both ends included.
        public static float value { get { return (float)NextDouble(); } }

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)NextDouble();
        }

        // Max excluded; returns min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            lock (s_lock)
            {
                return s_random.Next(min, max);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
            }
        }

        public static Quaternion rotation
        {
            get { return Quaternion.AngleAxis(Range(0f, 360f), onUnitSphere); }
        }
    }
}
