/*
 * Registers its own RectTransform as the container for position markers while enabled. On disable
 * it clears the container only if it is still the registered one, so a setter enabled later keeps
 * its registration.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class MindMapPositionIndicatorContainerSetter : CachedBehaviour
    {
        private MindMapPositionIndicator _mindMapPositionIndicator;

        protected void Awake()
        {
            _mindMapPositionIndicator = ServiceLocator.Resolve<MindMapPositionIndicator>();
        }

        protected void OnEnable()
        {
            _mindMapPositionIndicator.IndicatorsContainer = CachedRectTransform;
        }

        protected void OnDisable()
        {
            if (_mindMapPositionIndicator.IndicatorsContainer == CachedRectTransform)
            {
                _mindMapPositionIndicator.IndicatorsContainer = null;
            }
        }
    }
}
