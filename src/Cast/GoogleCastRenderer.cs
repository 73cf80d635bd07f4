/*
 * After each render of its camera, and while IsEnabled is true, copies the active frame into both
 * the landscape and the portrait texture. GoogleCastManager assigns both textures and toggles the
 * flag.
 */
using UnityEngine;

namespace Scripts.Cast
{
    /// <summary>
    /// code sampl from: https://developers.google.com/cast/docs/chromecast_unity_2017#transmitting_a_remote_display_session
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class GoogleCastRenderer : MonoBehaviour
    {
        public RenderTexture LandscapeTexture;
        public RenderTexture PortraitTexture;

        public bool IsEnabled { get; set; }

        private Camera _camera;

        private void Awake()
        {
            _camera = GetComponent<Camera>();
        }

        private void OnPostRender()
        {
            if (IsEnabled == false)
            {
                return;
            }

            // Both textures must be assigned while enabled. Blit scales the frame to each target's
            // size, so the texture that is not on display is filled as well.
            LandscapeTexture.DiscardContents(true, true);
            PortraitTexture.DiscardContents(true, true);

            Graphics.Blit(_camera.activeTexture, LandscapeTexture);
            Graphics.Blit(_camera.activeTexture, PortraitTexture);
        }
    }
}
