using UnityEngine;

namespace Scripts.Utils
{
    /// <summary>
    /// Scales and crops a readable texture in place, through its pixels.
    /// </summary>
    public static class TextureScaler
    {
        /// <summary>
        /// Point filtering takes the nearest source pixel; any other mode blends the four nearest.
        /// </summary>
        public static void Scale(Texture2D texture, int width, int height, FilterMode mode)
        {
            int sourceWidth = texture.width;
            int sourceHeight = texture.height;
            if (width <= 0 || height <= 0 || (width == sourceWidth && height == sourceHeight))
            {
                return;
            }

            Color[] source = texture.GetPixels();
            Color[] scaled = new Color[width * height];
            float ratioX = (float)sourceWidth / width;
            float ratioY = (float)sourceHeight / height;

            for (int y = 0; y < height; y++)
            {
                // Pixel centres are matched, so the image does not drift towards a corner.
                float sourceY = (y + 0.5f) * ratioY - 0.5f;
                for (int x = 0; x < width; x++)
                {
                    float sourceX = (x + 0.5f) * ratioX - 0.5f;
                    scaled[y * width + x] = mode == FilterMode.Point
                        ? GetPixel(source, sourceWidth, sourceHeight, Mathf.RoundToInt(sourceX), Mathf.RoundToInt(sourceY))
                        : GetPixelBilinear(source, sourceWidth, sourceHeight, sourceX, sourceY);
                }
            }

            texture.Resize(width, height);
            texture.SetPixels(scaled);
            texture.Apply();
        }

        /// <summary>
        /// Keeps the part of the texture inside rect, in pixels from the bottom left corner; the
        /// part of rect outside the texture is dropped. Pixels are copied as they are, so the
        /// filter mode changes nothing here.
        /// </summary>
        public static void Crop(Texture2D texture, Rect rect, FilterMode mode)
        {
            int sourceWidth = texture.width;
            int sourceHeight = texture.height;
            int fromX = Mathf.Clamp(Mathf.RoundToInt(rect.x), 0, sourceWidth);
            int fromY = Mathf.Clamp(Mathf.RoundToInt(rect.y), 0, sourceHeight);
            int toX = Mathf.Clamp(Mathf.RoundToInt(rect.x + rect.width), fromX, sourceWidth);
            int toY = Mathf.Clamp(Mathf.RoundToInt(rect.y + rect.height), fromY, sourceHeight);
            int width = toX - fromX;
            int height = toY - fromY;
            if (width <= 0 || height <= 0 || (width == sourceWidth && height == sourceHeight))
            {
                return;
            }

            Color[] source = texture.GetPixels();
            Color[] cropped = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                System.Array.Copy(source, (fromY + y) * sourceWidth + fromX, cropped, y * width, width);
            }

            texture.Resize(width, height);
            texture.SetPixels(cropped);
            texture.Apply();
        }

        private static Color GetPixel(Color[] pixels, int width, int height, int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        private static Color GetPixelBilinear(Color[] pixels, int width, int height, float x, float y)
        {
            int x0 = Mathf.FloorToInt(x);
            int y0 = Mathf.FloorToInt(y);
            float tx = x - x0;
            float ty = y - y0;

            Color bottom = Color.Lerp(GetPixel(pixels, width, height, x0, y0), GetPixel(pixels, width, height, x0 + 1, y0), tx);
            Color top = Color.Lerp(GetPixel(pixels, width, height, x0, y0 + 1), GetPixel(pixels, width, height, x0 + 1, y0 + 1), tx);
            return Color.Lerp(bottom, top, ty);
        }
    }
}
