// Stand-in for the Unity engine's Graphics.Blit: copies pixels where the source holds any, without shaders (stubs/UnityEngine, rendering).
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, null);
        }

        // The material is not applied (no shaders here); the source is scaled to the target by nearest sampling.
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (source == null || dest == null)
            {
                return;
            }
            Color32[] from = source.PixelBuffer;
            Color32[] to = dest.PixelBuffer;
            if (from == null || source.width == 0 || source.height == 0)
            {
                return;
            }
            for (int y = 0; y < dest.height; y++)
            {
                int sy = y * source.height / dest.height;
                for (int x = 0; x < dest.width; x++)
                {
                    to[y * dest.width + x] = from[sy * source.width + x * source.width / dest.width];
                }
            }
        }
    }
}
