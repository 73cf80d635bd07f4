// Stand-in for the Unity engine's Texture2D: a Color32 pixel buffer (row 0 at the bottom), decoded and encoded through StbImageSharp/StbImageWriteSharp (stubs/UnityEngine, rendering).
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGBA4444 = 13,
        BGRA32 = 14
    }

    public class Texture2D : Texture
    {
        private static Texture2D s_whiteTexture;

        private int _width;
        private int _height;
        private TextureFormat _format;
        private bool _mipChain;
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Allocate(width, height, textureFormat, mipChain);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain)
        {
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_whiteTexture == null)
                {
                    s_whiteTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    s_whiteTexture.name = "UnityWhite";
                    Color32[] pixels = s_whiteTexture._pixels;
                    for (int i = 0; i < pixels.Length; i++)
                    {
                        pixels[i] = new Color32(255, 255, 255, 255);
                    }
                }
                return s_whiteTexture;
            }
        }

        public override int width
        {
            get { return _width; }
            set { throw new UnityException("Can't set width of a Texture2D; use Reinitialize."); }
        }

        public override int height
        {
            get { return _height; }
            set { throw new UnityException("Can't set height of a Texture2D; use Reinitialize."); }
        }

        public TextureFormat format
        {
            get { return _format; }
        }

        public int mipmapCount
        {
            get
            {
                if (!_mipChain)
                {
                    return 1;
                }
                int count = 1;
                for (int size = Math.Max(_width, _height); size > 1; size /= 2)
                {
                    count++;
                }
                return count;
            }
        }

        public bool isReadable
        {
            // Always true here, and Apply ignores makeNoLongerReadable, while in Unity a texture
            // imported without Read/Write, or after Apply with makeNoLongerReadable set, reports
            // false and refuses pixel access.
            get { return true; }
        }

        internal override Color32[] PixelBuffer
        {
            get { return _pixels; }
        }

        private void Allocate(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0)
            {
                throw new UnityException("Failed to create texture because of invalid parameters.");
            }
            _width = width;
            _height = height;
            _format = textureFormat;
            _mipChain = mipChain;
            _pixels = new Color32[width * height];
        }

        private static bool HasAlpha(TextureFormat textureFormat)
        {
            return textureFormat != TextureFormat.RGB24;
        }

        private Color32 Stored(Color32 color)
        {
            if (!HasAlpha(_format))
            {
                color.a = 255;
            }
            else if (_format == TextureFormat.Alpha8)
            {
                color.r = color.g = color.b = 255;
            }
            return color;
        }

        public bool Reinitialize(int width, int height)
        {
            Allocate(width, height, _format, _mipChain);
            return true;
        }

        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            Allocate(width, height, format, hasMipMap);
            return true;
        }

        public bool Resize(int width, int height)
        {
            return Reinitialize(width, height);
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            return Reinitialize(width, height, format, hasMipMap);
        }

        // The buffer is the texture itself here, so there is nothing to upload.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        private int WrapCoordinate(int value, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Mathf.Clamp(value, 0, size - 1);
            }
            int wrapped = value % size;
            return wrapped < 0 ? wrapped + size : wrapped;
        }

        public Color GetPixel(int x, int y)
        {
            if (_width == 0 || _height == 0)
            {
                return Color.clear;
            }
            return _pixels[WrapCoordinate(y, _height) * _width + WrapCoordinate(x, _width)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                _pixels[y * _width + x] = Stored(color);
            }
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * _width - 0.5f;
            float y = v * _height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float tx = x - x0, ty = y - y0;
            Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(bottom, top, ty);
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, _width, _height);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] colors = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int column = 0; column < blockWidth; column++)
                {
                    colors[row * blockWidth + column] = _pixels[(y + row) * _width + x + column];
                }
            }
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, _width, _height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new UnityException("SetPixels called with invalid number of pixels in the array");
            }
            for (int row = 0; row < blockHeight; row++)
            {
                for (int column = 0; column < blockWidth; column++)
                {
                    _pixels[(y + row) * _width + x + column] = Stored(colors[row * blockWidth + column]);
                }
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < _pixels.Length)
            {
                throw new UnityException("SetPixels32 called with invalid number of pixels in the array");
            }
            for (int i = 0; i < _pixels.Length; i++)
            {
                _pixels[i] = Stored(colors[i]);
            }
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > _width || y + blockHeight > _height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
        }

        private static int BytesPerPixel(TextureFormat textureFormat)
        {
            switch (textureFormat)
            {
                case TextureFormat.Alpha8: return 1;
                case TextureFormat.RGBA4444: return 2;
                case TextureFormat.RGB24: return 3;
                default: return 4;
            }
        }

        // The bytes are read in the texture's format, rows from the bottom up.
        public void LoadRawTextureData(byte[] data)
        {
            int bytesPerPixel = BytesPerPixel(_format);
            // Only level 0 is read, even when the texture has a mip chain, whereas Unity expects
            // data for every level of the chain.
            if (data == null || data.Length < _pixels.Length * bytesPerPixel)
            {
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            for (int i = 0; i < _pixels.Length; i++)
            {
                int o = i * bytesPerPixel;
                switch (_format)
                {
                    case TextureFormat.Alpha8:
                        _pixels[i] = new Color32(255, 255, 255, data[o]);
                        break;
                    case TextureFormat.RGB24:
                        _pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255);
                        break;
                    case TextureFormat.ARGB32:
                        _pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]);
                        break;
                    case TextureFormat.BGRA32:
                        _pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]);
                        break;
                    case TextureFormat.RGBA4444:
                        int value = data[o] | (data[o + 1] << 8);
                        _pixels[i] = new Color32(Nibble(value >> 12), Nibble(value >> 8), Nibble(value >> 4), Nibble(value));
                        break;
                    default:
                        _pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
                        break;
                }
            }
        }

        private static byte Nibble(int value)
        {
            return (byte)((value & 0xF) * 17);
        }

        public byte[] GetRawTextureData()
        {
            int bytesPerPixel = BytesPerPixel(_format);
            // Holds level 0 only, whereas Unity's array also carries each further mip level when
            // the texture has a mip chain.
            byte[] data = new byte[_pixels.Length * bytesPerPixel];
            for (int i = 0; i < _pixels.Length; i++)
            {
                Color32 c = _pixels[i];
                int o = i * bytesPerPixel;
                switch (_format)
                {
                    case TextureFormat.Alpha8:
                        data[o] = c.a;
                        break;
                    case TextureFormat.RGB24:
                        data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b;
                        break;
                    case TextureFormat.ARGB32:
                        data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b;
                        break;
                    case TextureFormat.BGRA32:
                        data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a;
                        break;
                    case TextureFormat.RGBA4444:
                        int value = ((c.r / 17) << 12) | ((c.g / 17) << 8) | ((c.b / 17) << 4) | (c.a / 17);
                        data[o] = (byte)value; data[o + 1] = (byte)(value >> 8);
                        break;
                    default:
                        data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a;
                        break;
                }
            }
            return data;
        }

        // Copies from the active render texture (or the screen, which nothing draws to) into this texture at destX, destY.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture sourceTexture = RenderTexture.active;
            int sourceWidth = sourceTexture != null ? sourceTexture.width : Screen.width;
            int sourceHeight = sourceTexture != null ? sourceTexture.height : Screen.height;
            Color32[] sourcePixels = sourceTexture != null ? sourceTexture.PixelBuffer : null;
            int x0 = Mathf.RoundToInt(source.x), y0 = Mathf.RoundToInt(source.y);
            int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
            for (int row = 0; row < h; row++)
            {
                int sy = y0 + row, dy = destY + row;
                // Rows and columns outside either texture are skipped silently, whereas Unity logs
                // an error for reading pixels out of bounds.
                if (sy < 0 || sy >= sourceHeight || dy < 0 || dy >= _height)
                {
                    continue;
                }
                for (int column = 0; column < w; column++)
                {
                    int sx = x0 + column, dx = destX + column;
                    if (sx < 0 || sx >= sourceWidth || dx < 0 || dx >= _width)
                    {
                        continue;
                    }
                    _pixels[dy * _width + dx] = Stored(sourcePixels != null ? sourcePixels[sy * sourceWidth + sx] : new Color32());
                }
            }
        }

        // Decodes PNG or JPEG data and takes its size; false (texture unchanged) for anything else.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null || !(IsPng(data) || IsJpeg(data)))
            {
                // Unity also returns false on data it cannot decode, but it then replaces the
                // texture with a small question-mark image, while here the texture keeps its old
                // size and pixels.
                return false;
            }
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
            {
                return false;
            }
            bool hasAlpha = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
            Allocate(image.Width, image.Height, hasAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, _mipChain);
            for (int y = 0; y < _height; y++)
            {
                int sourceRow = (_height - 1 - y) * _width * 4;
                for (int x = 0; x < _width; x++)
                {
                    int o = sourceRow + x * 4;
                    _pixels[y * _width + x] = new Color32(image.Data[o], image.Data[o + 1], image.Data[o + 2], image.Data[o + 3]);
                }
            }
            // markNonReadable is ignored here, while Unity makes the texture unreadable after
            // loading when it is true.
            return true;
        }

        private static bool IsPng(byte[] data)
        {
            return data.Length >= 8 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
        }

        private static bool IsJpeg(byte[] data)
        {
            return data.Length >= 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
        }

        public byte[] EncodeToPNG()
        {
            bool withAlpha = HasAlpha(_format);
            return Encode(withAlpha ? 4 : 3, (writer, bytes, stream) =>
                writer.WritePng(bytes, _width, _height, withAlpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, stream));
        }

        public byte[] EncodeToJPG(int quality)
        {
            quality = Mathf.Clamp(quality, 1, 100);
            return Encode(3, (writer, bytes, stream) =>
                writer.WriteJpg(bytes, _width, _height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality));
        }

        public byte[] EncodeToJPG()
        {
            return EncodeToJPG(75);
        }

        // Rows are written top first, as the image files hold them.
        private byte[] Encode(int components, Action<ImageWriter, byte[], Stream> write)
        {
            byte[] bytes = new byte[_width * _height * components];
            for (int y = 0; y < _height; y++)
            {
                int targetRow = (_height - 1 - y) * _width * components;
                for (int x = 0; x < _width; x++)
                {
                    Color32 c = _pixels[y * _width + x];
                    int o = targetRow + x * components;
                    bytes[o] = c.r;
                    bytes[o + 1] = c.g;
                    bytes[o + 2] = c.b;
                    if (components == 4)
                    {
                        bytes[o + 3] = c.a;
                    }
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                write(new ImageWriter(), bytes, stream);
                return stream.ToArray();
            }
        }
    }
}
