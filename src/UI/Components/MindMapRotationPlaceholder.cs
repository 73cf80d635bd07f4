/*
 * When enabled, reparents the shared MindMapRotationController under this object. It then resets
 * the controller's local position, scale and rotation, stretches its RectTransform to fill this
 * one using anchors from zero to one with zero offsets, and activates it. If the controller cannot
 * be resolved, it logs an error and returns.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class MindMapRotationPlaceholder : CachedBehaviour
    {
        protected void OnEnable()
        {
            var mindMapInput = ServiceLocator.Resolve<MindMapRotationController>();
            if (mindMapInput == null)
            {
                Log.Error("MindMapRotationPlaceholder failed on " + gameObject.name);
                return;
            }

            mindMapInput.CachedTransform.SetParent(CachedTransform);
            mindMapInput.CachedTransform.localPosition = Vector3.zero;
            mindMapInput.CachedTransform.localScale = Vector3.one;
            mindMapInput.CachedTransform.localRotation = Quaternion.identity;
            mindMapInput.CachedRectTransform.anchorMin = Vector2.zero;
            mindMapInput.CachedRectTransform.anchorMax = Vector2.one;
            mindMapInput.CachedRectTransform.offsetMax = Vector2.zero;
            mindMapInput.CachedRectTransform.offsetMin = Vector2.zero;
            mindMapInput.gameObject.SetActive(true);
        }
    }
}
