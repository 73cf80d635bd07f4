// Stand-in for the Unity engine's Canvas, RenderMode, CanvasGroup, CanvasRenderer and ICanvasRaycastFilter (stubs/UnityEngine, engine core).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;

        public RenderMode renderMode
        {
            get { return _renderMode; }
            set
            {
                _renderMode = value;
                PlaceOverlay();
            }
        }

        public Camera worldCamera { get; set; }

        public int sortingOrder { get; set; }

        /// <summary>The screen area the canvas covers.</summary>
        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        internal override void OnAttached()
        {
            PlaceOverlay();
        }

        // A root overlay canvas covers the screen with one unit per pixel, so its world space is screen space.
        internal void PlaceOverlay()
        {
            if (_renderMode == RenderMode.ScreenSpaceOverlay && transform is RectTransform && transform.parent == null)
            {
                transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            }
        }

        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
