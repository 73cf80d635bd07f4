/*
 * Sets the CanvasScaler's scale factor once, at Start, to the smaller of two limits. One comes
 * from the screen's physical diagonal and one from its pixel resolution compared with
 * ReferenceResolution. Neither limit exceeds 1, so the canvas is only ever shrunk.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
	[RequireComponent(typeof(CanvasScaler))]
	public class CanvasScaleFactorAdjuster : MonoBehaviour
	{
		[Tooltip("inches")]
		public float maxPhysicalSize;
		public Vector2 ReferenceResolution;
		private CanvasScaler _canvasScaler;

		private void Start()
		{
			_canvasScaler = GetComponent<CanvasScaler>();
			UpdateCanvasScale();
		}

		private void UpdateCanvasScale()
		{
			_canvasScaler.scaleFactor = Mathf.Min(GetScaleBasedOnPhysicalSize(), GetScaleBasedOnScreenResolution());
		}

		private float GetScaleBasedOnScreenResolution()
		{
			var maxResolution = Mathf.Max(Screen.width, Screen.height);
			var minResolution = Mathf.Min(Screen.width, Screen.height);

			var referenceMaxResolution = Mathf.Max(ReferenceResolution.x, ReferenceResolution.y);
			var referenceMinResolution = Mathf.Min(ReferenceResolution.x, ReferenceResolution.y);

			// Long side is compared with long side and short with short, so orientation does not
			// matter. Example: 1280x720 against 1920x1080 gives min(1, 0.667) twice, so 0.667.
			var referenceScale = Mathf.Min(1, maxResolution / referenceMaxResolution);
			var scaleCandidatesX = Mathf.Min(1, minResolution / referenceMinResolution);
			return Mathf.Min(referenceScale, scaleCandidatesX);
		}

		private float GetScaleBasedOnPhysicalSize()
		{
			var dpi = Screen.dpi;
			// Screen.dpi is 0 when unknown, in which case the physical limit is skipped by
			// returning 1.
			if (Mathf.Approximately(dpi, 0.0f))
			{
				return 1;
			}
			var width = Screen.width / dpi;
			var height = Screen.height / dpi;
			// This is the diagonal in inches. For example, 2000x1200 px at 200 dpi is 10x6 in, a
			// diagonal of about 11.66. With maxPhysicalSize 10 the factor is 10 / 11.66 ≈ 0.86.
			var physicalResolution = new Vector2(width, height).magnitude;
			if (physicalResolution <= maxPhysicalSize)
			{
				return 1;
			}
			return maxPhysicalSize / physicalResolution;
		}

	}

}
