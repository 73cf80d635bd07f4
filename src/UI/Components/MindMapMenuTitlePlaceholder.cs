/*
 * When enabled, moves the shared MindMapMenuTitle under this placeholder, makes it fill the
 * placeholder, activates it and applies this placeholder's popup-button setting. If the service
 * cannot be resolved, it logs an error and returns.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class MindMapMenuTitlePlaceholder : CachedBehaviour
    {
        [SerializeField] private bool _isPopupButtonEnabled = true;

        protected void OnEnable()
        {
            var mindmapMenuTitle = ServiceLocator.Resolve<MindMapMenuTitle>();
            if (mindmapMenuTitle == null)
            {
                Log.Error("MindMapMenuTitlePlaceholder failed on " + gameObject.name);
                return;
            }

            mindmapMenuTitle.CachedTransform.SetParent(CachedTransform);
            // Resetting local position, scale and rotation discards whatever the previous parent
            // left behind. Anchors from zero to one with zero offsets make the title's rect match
            // this placeholder's rect exactly.
            mindmapMenuTitle.CachedTransform.localPosition = Vector3.zero;
            mindmapMenuTitle.CachedTransform.localScale = Vector3.one;
            mindmapMenuTitle.CachedTransform.localRotation = Quaternion.identity;
            mindmapMenuTitle.CachedRectTransform.anchorMin = Vector2.zero;
            mindmapMenuTitle.CachedRectTransform.anchorMax = Vector2.one;
            mindmapMenuTitle.CachedRectTransform.offsetMax = Vector2.zero;
            mindmapMenuTitle.CachedRectTransform.offsetMin = Vector2.zero;

            mindmapMenuTitle.gameObject.SetActive(true);

            // Applied on every enable, so each placeholder decides on its own whether the popup
            // button is visible.
            mindmapMenuTitle.IsPopupButtonEnabled = _isPopupButtonEnabled;
        }
    }
}
