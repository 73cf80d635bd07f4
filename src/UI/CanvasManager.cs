/*
 * Wraps the Canvas on the same GameObject with coordinate and hit-test helpers. It converts screen
 * points to world or local positions in the canvas or in any RectTransform, and checks whether a
 * screen point hits any UI raycast target. It also moves a RectTransform back inside the canvas's
 * pixel rectangle. Awake caches the Canvas and its RectTransform, so every helper depends on Awake
 * having run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasManager : MonoBehaviour
    {
        private Canvas _canvas;
        private RectTransform _rectTransform;

        protected void Awake()
        {
            _canvas = GetComponent<Canvas>();
            _rectTransform = _canvas.GetComponent<RectTransform>();
        }
        
        public Rect PixelAdjustRect(RectTransform rectTransform)
        {
            // Delegates to RectTransformUtility, using this canvas for pixel snapping.
            return RectTransformUtility.PixelAdjustRect(rectTransform, _canvas);
        }

        public Vector3 ScreenPointToCanvasWorldPosition(Vector2 screenPoint)
        {
            return ScreenPointToRectTransformWorldPosition (screenPoint, _rectTransform);
        }

        public Vector3 ScreenPointToRectTransformWorldPosition(Vector2 screenPoint, RectTransform rectTransform)
        {
            Vector3 worldPoint;
            Camera cam = null;
            // Screen-space overlay canvases need a null camera for this conversion; other render
            // modes use the canvas's world camera.
            if(_canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                cam = _canvas.worldCamera;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPoint, cam, out worldPoint);
            return worldPoint;
        }

        public Vector2 ScreenPointToCanvasLocalPosition(Vector2 screenPoint)
        {
            return ScreenPointToRectTransformLocalPosition (screenPoint, _rectTransform);
        }

        public Vector2 ScreenPointToRectTransformLocalPosition(Vector2 screenPoint, RectTransform rectTransform)
        {
            Vector2 localPoint;
            Camera cam = null;
            // Chooses the camera by render mode in the same way as the world-position conversion.
            if(_canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                cam = _canvas.worldCamera;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, cam, out localPoint);
            return localPoint;
        }

        /// <summary>
        /// Returns true if any raycaster managed by the current EventSystem hits something at the
        /// point, not only this canvas.
        /// </summary>
        public bool IsOverlapedByUI(Vector2 screenPosition)
        {
            var eventSystem = EventSystem.current;
            var eventData = new PointerEventData(eventSystem);
            eventData.position = screenPosition;
                        
            var results = new List<RaycastResult>();
            eventSystem.RaycastAll (eventData, results);

            return results.Count > 0;
        }

        /// <summary>
        /// Computes how far the transform's world corners extend beyond the canvas pixelRect and
        /// shifts the transform back by that amount. For each axis it keeps the largest overflow
        /// seen in one direction. For example, with bounds spanning 0 to 800 in x, a corner at
        /// x=850 gives max.x=50 and min.x=0, so offset.x becomes 50 and the transform moves 50
        /// left.
        /// </summary>
        public void FitIntoCanvasBounds(RectTransform transformToFit)
        {
            // GetWorldCorners fills the corners in bottom-left, top-left, top-right, bottom-right
            // order. Those corners are compared directly with pixelRect.
            var corners = new Vector3[4];
            transformToFit.GetWorldCorners (corners);

            var bounds = _canvas.pixelRect;
            var offset = Vector2.zero;
            foreach (var corner in corners)
            {
                // A corner inside the bounds adds no offset.
                if (bounds.Contains (corner))
                    continue;

                // max holds the overshoot past the right and top edges, clamped to be
                // non-negative; min holds the overshoot past the left and bottom edges, clamped to
                // be non-positive.
                var max = Vector2.Max (Vector2.zero, (Vector2)corner - (bounds.center + bounds.size / 2f));
                var min = Vector2.Min (Vector2.zero, (Vector2)corner - (bounds.center - bounds.size / 2f));
                var cornerOffset = Vector2.zero;
                if (Mathf.Approximately (max.x, 0) || Mathf.Approximately (min.x, 0))
                {
                    cornerOffset.x = max.x + min.x;
                }

                if (Mathf.Approximately (max.y, 0) || Mathf.Approximately (min.y, 0))
                {
                    cornerOffset.y = max.y + min.y;
                }

                // Once an axis has an offset, a corner that overflows in the opposite direction is
                // ignored. If the transform spills over both sides, the first direction found
                // wins.
                if (Mathf.Approximately (offset.x, 0) || Mathf.Approximately (Mathf.Sign (offset.x), Mathf.Sign (cornerOffset.x)))
                {
                    offset.x = Mathf.Abs (cornerOffset.x) > Mathf.Abs (offset.x) ? cornerOffset.x : offset.x;
                }

                if (Mathf.Approximately (offset.y, 0) || Mathf.Approximately (Mathf.Sign (offset.y), Mathf.Sign (cornerOffset.y)))
                {
                    offset.y = Mathf.Abs (cornerOffset.y) > Mathf.Abs (offset.y) ? cornerOffset.y : offset.y;
                }
            }

            // Subtracts the offset, so an overflow to the right (positive) moves the transform
            // left.
            transformToFit.position -= (Vector3)offset;
        }
    }
}
