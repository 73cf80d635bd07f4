// Stand-in for the Unity engine's RenderTexture: nothing renders into it, so it stays blank unless blitted to (stubs/UnityEngine, rendering).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_temporaryPool = new List<RenderTexture>();

        private Color32[] _pixels;
        private bool _created;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        internal override Color32[] PixelBuffer
        {
            get
            {
                int count = width * height;
                if (_pixels == null || _pixels.Length != count)
                {
                    _pixels = new Color32[count];
                }
                return _pixels;
            }
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            for (int i = 0; i < s_temporaryPool.Count; i++)
            {
                RenderTexture pooled = s_temporaryPool[i];
                // A pooled texture matches on width, height and depth alone, whereas Unity's
                // temporary pool also compares format, antialiasing and other settings.
                if (pooled != null && pooled.width == width && pooled.height == height && pooled.depth == depthBuffer)
                {
                    s_temporaryPool.RemoveAt(i);
                    return pooled;
                }
            }
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_temporaryPool.Contains(temp))
            {
                s_temporaryPool.Add(temp);
            }
        }

        public bool Create()
        {
            // Only raises a flag and always succeeds, while Unity allocates the texture on the GPU
            // here.
            _created = true;
            return true;
        }

        public bool IsCreated()
        {
            return _created;
        }

        public void Release()
        {
            _created = false;
            _pixels = null;
        }

        public void DiscardContents()
        {
            DiscardContents(true, true);
        }

        public void DiscardContents(bool discardColor, bool discardDepth)
        {
            if (discardColor)
            {
                _pixels = null;
            }
        }
    }
}
