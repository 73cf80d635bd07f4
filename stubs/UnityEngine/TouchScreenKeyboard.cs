// Stand-in for the Unity engine's TouchScreenKeyboard: the system soft keyboard, hidden unless a test shows it (stubs/UnityEngine, engine core).
namespace UnityEngine
{
    public static class TouchScreenKeyboard
    {
        /// <summary>Whether the system keyboard is shown; settable by tests (stand-in-only setter).</summary>
        public static bool visible { get; set; }

        /// <summary>The screen area the system keyboard covers; settable by tests (stand-in-only setter).</summary>
        public static Rect area { get; set; }
    }
}
