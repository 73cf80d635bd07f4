/*
 * Layout panel for the single premium pack popup. Activate moves the view's parts under this
 * panel's placeholder transforms and copies this panel's grid settings onto the features layout.
 * Different panels can therefore give one view different sizes and positions.
 */
using Scripts.UI.Components;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class SinglePackPanel : PopupPanel<SinglePremiumPackPopupView>
    {
#pragma warning disable 0649
        [SerializeField] 
        private RectTransform _backgroundRectTransform;
        [SerializeField]
        private RectTransform _featureItemsRectTransform;
        public Vector2 FeaturePackPrefferedSize;
        public Vector2 FeaturePacksSpacing;
        public RectOffset FeaturePacksPadding;
        public GridLayoutGroup.Constraint FeatureItemsConstraint;
        public int FeatureItemsContraintCount;
        [SerializeField]
        private RectTransform _purchasePremiumButtonRectTransform;
        [SerializeField]
        private RectTransform _titleRectTransform;
        [SerializeField]
        private RectTransform _learnMoreButtonRectTransform;
        [SerializeField]
        private RectTransform _closePopupButtonRectTransform;
        [SerializeField]
        private RectTransform _splitterRectTransform;
#pragma warning restore 0649

        public override void Activate(SinglePremiumPackPopupView view)
        {
            Reparent(view.BackgroundRectTransform, _backgroundRectTransform);
            Reparent(view.FeaturesScrollRectTransform, _featureItemsRectTransform);
            // A new RectOffset is built from the serialized values, so the layout gets its own
            // instance instead of sharing the panel's object.
            RectOffset px = new RectOffset(FeaturePacksPadding.left, FeaturePacksPadding.right, FeaturePacksPadding.top,
                FeaturePacksPadding.bottom
            );
            view.FeaturesLayout.padding = px;
            view.FeaturesLayout.spacing = FeaturePacksSpacing;
            view.FeaturesLayout.cellSize = FeaturePackPrefferedSize;
            view.FeaturesLayout.constraint = FeatureItemsConstraint;
            view.FeaturesLayout.constraintCount = FeatureItemsContraintCount;
            // Both the purchase button and the rewarded-ad button go under the same placeholder.
            // Passing false keeps their local position, size and anchors rather than their world
            // position.
            view.PurchasePremiumButtonRectTransform.SetParent(_purchasePremiumButtonRectTransform, false);
            view.WatchRewardedAdButtonRectTransform.SetParent(_purchasePremiumButtonRectTransform, false);
            Reparent(view.TitleRectTransform, _titleRectTransform);
            Reparent(view.LearnMoreButtonRectTransform, _learnMoreButtonRectTransform);
            Reparent(view.ClosePopupButtonRectTransform, _closePopupButtonRectTransform);
            Reparent(view.SplitterRectTransform, _splitterRectTransform);
        }
    }
}
