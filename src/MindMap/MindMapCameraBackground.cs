using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.MindMap
{
    /// <summary>
    /// The image behind the mind map, drawn by its own camera. The image covers the whole screen
    /// keeping its aspect; what does not fit is cut off equally on both sides.
    /// </summary>
    public class MindMapCameraBackground : MonoBehaviour, IService
    {
        [SerializeField]
        private Camera _backgroundCamera;
        [SerializeField]
        private RawImage _backgroundImage;

        private int _imageWidth;
        private int _imageHeight;
        private Vector2 _screenSize;

        public Type ServiceType => GetType();

        public Camera BackgroundCamera => _backgroundCamera;

        /// <summary>
        /// Width and height are the image's own size, which may differ from the texture's when a
        /// smaller copy is loaded. A null texture hides the image.
        /// </summary>
        public void SetBackgroundTexture(Texture texture, int width, int height)
        {
            _backgroundImage.texture = texture;
            _backgroundImage.enabled = texture != null;
            _imageWidth = width > 0 ? width : (texture != null ? texture.width : 0);
            _imageHeight = height > 0 ? height : (texture != null ? texture.height : 0);
            FitToScreen();
        }

        protected void Update()
        {
            if (_screenSize.x != Screen.width || _screenSize.y != Screen.height)
            {
                FitToScreen();
            }
        }

        private void FitToScreen()
        {
            _screenSize = new Vector2(Screen.width, Screen.height);
            if (_imageWidth <= 0 || _imageHeight <= 0 || _screenSize.x <= 0 || _screenSize.y <= 0)
            {
                _backgroundImage.uvRect = new Rect(0, 0, 1, 1);
                return;
            }

            // A 2000x1000 image on a 1000x2000 screen shows the middle quarter of its width.
            float imageAspect = (float)_imageWidth / _imageHeight;
            float screenAspect = _screenSize.x / _screenSize.y;
            if (imageAspect > screenAspect)
            {
                float visibleWidth = screenAspect / imageAspect;
                _backgroundImage.uvRect = new Rect((1f - visibleWidth) / 2f, 0, visibleWidth, 1);
            }
            else
            {
                float visibleHeight = imageAspect / screenAspect;
                _backgroundImage.uvRect = new Rect(0, (1f - visibleHeight) / 2f, 1, visibleHeight);
            }
        }
    }
}
