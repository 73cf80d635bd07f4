/*
 * Whenever this object is enabled, moves the shared ARCoreErrorMessage service under it, stretches
 * the message to fill this rect and activates it.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
	/// <summary>
    /// Basic ARCore message panel.
	/// </summary>
	public class ARCoreErrorMessagePlaceholder : CachedBehaviour
	{
        protected void OnEnable()
	    {
	        var message = ServiceLocator.Resolve<ARCoreErrorMessage>();
	        // A missing service is only logged, and nothing is reparented.
	        if (message == null)
	        {
	            Log.Error($"ARCoreMessagePlaceholder failed on {gameObject.name}");
	            return;
	        }
	        // SetParent keeps world placement by default, hence the explicit resets below. Anchors
	        // of 0..1 with zero offsets then make the message cover the placeholder exactly.
	        message.CachedTransform.SetParent(CachedTransform);
	        message.CachedTransform.localPosition = Vector3.zero;
	        message.CachedTransform.localScale = Vector3.one;
	        message.CachedTransform.localRotation = Quaternion.identity;
            message.CachedRectTransform.anchorMin = Vector2.zero;
            message.CachedRectTransform.anchorMax = Vector2.one;
            message.CachedRectTransform.offsetMax = Vector2.zero;
            message.CachedRectTransform.offsetMin = Vector2.zero;
            message.gameObject.SetActive(true);
	    }
    }
}
