/*
 * Renders a camera into an off-screen texture and reads the result back into a Texture2D.
 * RenderIntoOutput has to run before GetTexture2D, which reads from Output, and DisposeOutput
 * returns the temporary texture to the pool.
 */
using UnityEngine;

namespace Scripts.Utils
{
    public class RenderIntoTexture : MonoBehaviour
    {
        public Camera RenderFromCamera;
        public bool IsTransparentTexture;

        [HideInInspector] public RenderTexture Output;

        public void RenderIntoOutput()
        {
            var width = Screen.width;
            var height = Screen.height;

            if (Output != null)
                DisposeOutput();

            // Screen-sized pooled texture with a 24-bit depth buffer; any previous Output was
            // released just above.
            Output = RenderTexture.GetTemporary(width, height, 24);
            RenderInto(Output);
        }

        public void RenderInto(RenderTexture output)
        {
            // The camera's own target is restored after rendering, so it keeps drawing where it
            // drew before.
            var targetTexture = RenderFromCamera.targetTexture;
            RenderFromCamera.targetTexture = output;
            RenderFromCamera.Render();
            RenderFromCamera.targetTexture = targetTexture;
        }

        public Texture2D GetTexture2D()
        {
            var textureFormat = IsTransparentTexture ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            var width = Output.width;
            var height = Output.height;
            var texture = new Texture2D(width, height, textureFormat, false);
            // ReadPixels reads from the active render texture, so Output is made active briefly
            // and the previous active texture is restored.
            var active = RenderTexture.active;
            RenderTexture.active = Output;
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            RenderTexture.active = active;
            return texture;
        }

        public void DisposeOutput()
        {
            RenderTexture.ReleaseTemporary(Output);
            Output = null;
        }
    }
}
