/*
 * On each enable, pulls the shared ScreenCaptureButton service under this object, resets its
 * transform, stretches it to fill this rect and activates it. If the service can't be resolved, it
 * logs an error and leaves the button alone.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
public class ScreenCaptureButtonPlaceholder : CachedBehaviour
{
    protected void OnEnable()
    {
        ScreenCaptureButton screenCaptureButton = ServiceLocator.Resolve<ScreenCaptureButton>();

        if (screenCaptureButton == null)
        {
            Log.Error("ScreenCaptureButton failed on " + gameObject.name);
            return;
        }
        
        screenCaptureButton.CachedTransform.SetParent(CachedTransform);
        screenCaptureButton.CachedTransform.localPosition = Vector3.zero;
        screenCaptureButton.CachedTransform.localScale = Vector3.one;
        screenCaptureButton.CachedTransform.localRotation = Quaternion.identity;

        // Zero offsets with full-range anchors make the button match the placeholder's size
        // exactly.
        screenCaptureButton.CachedRectTransform.anchorMin = Vector2.zero;
        screenCaptureButton.CachedRectTransform.anchorMax = Vector2.one;
        screenCaptureButton.CachedRectTransform.offsetMax = Vector2.zero;
        screenCaptureButton.CachedRectTransform.offsetMin = Vector2.zero;

        screenCaptureButton.gameObject.SetActive(true);
    }
}
}
