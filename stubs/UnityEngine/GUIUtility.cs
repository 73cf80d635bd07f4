// Stand-in for the Unity engine's GUIUtility: the system clipboard, kept in memory (stubs/UnityEngine, engine core).
namespace UnityEngine
{
    public static class GUIUtility
    {
        private static string s_copyBuffer = string.Empty;

        public static string systemCopyBuffer
        {
            get { return s_copyBuffer; }
            set { s_copyBuffer = value ?? string.Empty; }
        }
    }
}
