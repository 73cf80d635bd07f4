/*
 * One tile in the premium features list. It shows the feature's image and either the unlocked icon
 * or the feature's tier icon from UIConfig. The layout can set the tile's preferred size.
 */
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class PremiumFeatureItem : CachedBehaviour
    {
        [SerializeField] private Image _featureImage;
        [SerializeField] private Image _unlockedIcon;
        [SerializeField] private LayoutElement _layoutElement;

        public Vector2 PrefferedSize
        {
            set
            {
                _layoutElement.preferredHeight = value.y;
                _layoutElement.preferredWidth = value.x;
            }
        }

        public void Setup(PremiumFeatureProduct premiumFeature, bool isUnlocked)
        {
            _featureImage.sprite = premiumFeature.DescriptionImage;
            // UIConfig is resolved on each Setup call. The tier icon is used only while the
            // feature is locked.
            var uiConfig = ServiceLocator.Resolve<UIConfig>();
            _unlockedIcon.sprite = isUnlocked ? uiConfig[IconId.PremiumFeatureUnlocked] : uiConfig[premiumFeature.TierIcon];
        }
    }
}
