// Stand-in for the Unity engine's Screen: a fixed portrait phone screen (stubs/UnityEngine, engine core).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static float dpi
        {
            get { return 420f; }
        }
    }
}
