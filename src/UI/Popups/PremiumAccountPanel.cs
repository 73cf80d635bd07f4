/*
 * A layout variant of the premium features popup. Activate moves the view's parts into this
 * panel's slots: background, feature scroll list, buttons, texts and picture switcher. It
 * configures the feature grid and the scroll directions from inspector values and refreshes the
 * view's scroll in play mode. Different panel instances can arrange the same view differently.
 */
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class PremiumAccountPanel : PopupPanel<PremiumFeaturesPopupView>
    {
        [SerializeField] private RectTransform _backgroundRectTransform;
        [SerializeField] private RectTransform _featureItemsRectTransform;

        public Vector2 FeatureItemsPrefferedSize;
        public Vector2 FeatureItemsSpacing;
        public RectOffset FeatureItemsPadding;
        public GridLayoutGroup.Constraint FeatureItemsConstraint;
        public int FeatureItemsContraintCount;
        public bool ScrollHorizontally;
        public bool ScrollVertically;

        [SerializeField] private RectTransform _purchasePremiumButtonRectTransform;
        [SerializeField] private RectTransform _featureDescriptionRectTransform; 
        [SerializeField] private RectTransform _featureNameRectTransform;
        [SerializeField] private RectTransform _premiumFunctionTitleRectTransform;
        [SerializeField] private RectTransform _picturesSwitcherRectTransform;

        [SerializeField] private TextAlignmentOptions _featureNameAligment;
        [SerializeField] private TextAlignmentOptions _featureDescriptionAligment;

        [SerializeField] private RectTransform _learnMoreButtonRectTransform;
        [SerializeField] private RectTransform _closePopupButtonRectTransform;

        public override void Activate(PremiumFeaturesPopupView view)
        {
            Reparent(view.BackgroundRectTransform,  _backgroundRectTransform);
            // The scroll is reparented first, so the size read below is its size inside the new
            // slot.
            Reparent(view.FeaturesScrollRectTransform, _featureItemsRectTransform);

            // A copy, so the centering below does not change the inspector's FeatureItemsPadding.
            RectOffset featurePadding = new RectOffset(FeatureItemsPadding.left, FeatureItemsPadding.right, FeatureItemsPadding.top, FeatureItemsPadding.bottom);
            
            // Horizontal scrolling takes priority when both flags are set. Otherwise, including
            // when neither is set, the vertical padding is recomputed.
            if (ScrollHorizontally)
            {
                // Centers one cell across the scroll. Example: width 800 and cell width 500 give
                // FloorToInt(150) = 150 on each side; a cell wider than the scroll gives 0.
                featurePadding.right = featurePadding.left = Mathf.Max(0, Mathf.FloorToInt((view.FeaturesScrollRectTransform.GetSize().x - FeatureItemsPrefferedSize.x)/2f));
            }
            else
            {
                featurePadding.bottom = featurePadding.top = Mathf.Max(0, Mathf.FloorToInt((view.FeaturesScrollRectTransform.GetSize().y - FeatureItemsPrefferedSize.y)/2f));
            }
            view.FeaturesLayout.padding = featurePadding;
            view.FeaturesLayout.spacing = FeatureItemsSpacing;
            
            view.FeaturesLayout.cellSize = FeatureItemsPrefferedSize;
            view.FeaturesLayout.constraint = FeatureItemsConstraint;
            view.FeaturesLayout.constraintCount = FeatureItemsContraintCount;

            view.PremiumFeaturesScrollRect.horizontal = ScrollHorizontally;
            view.PremiumFeaturesScrollRect.vertical = ScrollVertically;
            
            Reparent(view.PurchasePremiumButtonRectTransform, _purchasePremiumButtonRectTransform);
            Reparent(view.FeatureDescriptionRectTransform, _featureDescriptionRectTransform);
            Reparent(view.FeatureNameRectTransform, _featureNameRectTransform);
            Reparent(view.PremiumFunctionTitleRectTransform, _premiumFunctionTitleRectTransform);
            Reparent(view.PicturesSwitcherRectTransform, _picturesSwitcherRectTransform);
            Reparent(view.LearnMoreButtonRectTransform, _learnMoreButtonRectTransform);
            Reparent(view.ClosePopupButtonRectTransform, _closePopupButtonRectTransform);

            view.FeatureName.alignment = _featureNameAligment;
            view.FeatureDescription.alignment = _featureDescriptionAligment;
            // Skipped outside play mode, so Activate can also lay out the view in the editor.
            if (Application.isPlaying)
            {
                view.UpdateScroll();
            }
        }
    }
}
