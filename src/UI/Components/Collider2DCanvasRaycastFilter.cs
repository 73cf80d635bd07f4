/*
 * Limits UI raycast hits on this rect to points inside its Collider2D, so non-rectangular shapes
 * receive clicks only within their outline. The screen point is projected onto the rect's plane,
 * then tested against the collider in world space.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    [RequireComponent(typeof(RectTransform),typeof(Collider2D))]
	public class Collider2DCanvasRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
	{
		Collider2D colliderMask;
		RectTransform rectTransform;

		protected void Awake()
		{
			colliderMask = GetComponent<Collider2D>();
			rectTransform = GetComponent<RectTransform>();
		}

		public bool IsRaycastLocationValid(Vector2 screenPosition, Camera eventCamera)
		{
			Vector3 worldPoint;
			var valid = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPosition, eventCamera, out worldPoint);
			// If the point cannot be projected onto the rect's plane, the hit is rejected without
			// consulting the collider.
			if (valid)
			{
				valid = colliderMask.OverlapPoint(worldPoint);
			}
			return valid;
		}
	}
}
