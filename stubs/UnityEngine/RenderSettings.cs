// Stand-in for the Unity engine's RenderSettings: scene render state only (stubs/UnityEngine, rendering).
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
    }
}
