// Stand-in for the Unity engine's Time: a fixed 1/60 s frame step, real clock for realtimeSinceStartup (stubs/UnityEngine, engine core).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private const float FrameStep = 1f / 60f;

        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static float s_time;
        private static float s_unscaledTime;
        private static float s_fixedTime;
        private static int s_frameCount;
        private static float s_timeScale = 1f;
        private static float s_fixedDeltaTime = 0.02f;

        public static float deltaTime
        {
            // Each frame lasts exactly 1/60 s scaled by timeScale here, while Unity measures the
            // real time of each frame.
            get { return FrameStep * s_timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return FrameStep; }
        }

        public static float time
        {
            get { return s_time; }
        }

        public static float unscaledTime
        {
            get { return s_unscaledTime; }
        }

        public static float fixedTime
        {
            get { return s_fixedTime; }
        }

        public static float realtimeSinceStartup
        {
            // Counted from the first use of this class, not from player start as in Unity.
            get { return (float)s_clock.Elapsed.TotalSeconds; }
        }

        public static int frameCount
        {
            get { return s_frameCount; }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return s_fixedDeltaTime; }
            set { s_fixedDeltaTime = value; }
        }

        internal static void AdvanceFrame()
        {
            s_frameCount++;
            s_time += deltaTime;
            s_unscaledTime += FrameStep;
        }

        /// <summary>Advances fixed time by one step if it lags game time; the loop runs FixedUpdate for each step.</summary>
        internal static bool NextFixedStep()
        {
            float step = s_fixedDeltaTime;
            if (step <= 0f || s_fixedTime + step > s_time + 1e-5f)
            {
                return false;
            }
            s_fixedTime += step;
            return true;
        }
    }
}
