// Stand-in for UnityEngine.UI.GraphicRaycaster: the raycast module of a canvas; it hits the canvas's raycast-target graphics whose rect holds the point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        // An overlay canvas needs no camera; other canvases use theirs, or the main camera.
        public override Camera eventCamera
        {
            get
            {
                var canvas = GetComponent<Canvas>();
                if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    return null;
                }
                return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            }
        }

        /// <summary>The canvas draws its active, enabled graphics in hierarchy order, so a later one has a greater depth
        /// and lies on top; hits are appended topmost first. A graphic without a size holds no point; one under a nested
        /// canvas is that canvas's (drawn by it, or not at all while it is disabled).</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            var hits = new List<RaycastResult>();
            int depth = 0;
            foreach (var graphic in canvas.GetComponentsInChildren<Graphic>())
            {
                if (!graphic.IsActive() || graphic.canvas != canvas)
                {
                    continue;
                }
                depth++;
                if (graphic.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, eventCamera))
                {
                    hits.Add(new RaycastResult
                    {
                        gameObject = graphic.gameObject, module = this, depth = depth, sortingOrder = canvas.sortingOrder,
                        screenPosition = eventData.position
                    });
                }
            }
            for (int i = hits.Count - 1; i >= 0; i--)
            {
                RaycastResult hit = hits[i];
                hit.index = resultAppendList.Count;
                resultAppendList.Add(hit);
            }
        }
    }
}
