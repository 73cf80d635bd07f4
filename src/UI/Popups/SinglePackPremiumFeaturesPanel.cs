/*
 * Layout panel for the single pack premium features popup. Activate reparents the view's parts
 * under this panel's placeholders and configures the features grid and scroll directions. It pads
 * the grid so a cell is centred on the scroll axis, sets the text alignment, and refreshes the
 * scroll when in play mode.
 */
using Scripts.UI.Components;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class SinglePackPremiumFeaturesPanel : PopupPanel<SinglePackPremiumFeaturesPopupView>
    {
#pragma warning disable 0649
        [SerializeField] 
        private RectTransform _backgroundRectTransform;
        [SerializeField]
        private RectTransform _featureItemsRectTransform;
        public Vector2 FeatureItemsPrefferedSize;
        public Vector2 FeatureItemsSpacing;
        public RectOffset FeatureItemsPadding;
        public GridLayoutGroup.Constraint FeatureItemsConstraint;
        public int FeatureItemsContraintCount;
        public bool ScrollHorizontally;
        public bool ScrollVertically;
        [SerializeField]
        private RectTransform _purchasePremiumButtonRectTransform;
        [SerializeField]
        private RectTransform _featureDescriptionRectTransform;
        [SerializeField]
        private RectTransform _featureNameRectTransform;
        [SerializeField]
        private RectTransform _picturesSwitcherRectTransform;
        [SerializeField]
        private TextAlignmentOptions _featureNameAligment;
        [SerializeField]
        private TextAlignmentOptions _featureDescriptionAligment;
        [SerializeField]
        private RectTransform _closePopupButtonRectTransform;
        [SerializeField]
        private RectTransform _titleRectTransform;
        [SerializeField]
        private RectTransform _splitterRectTransform;
#pragma warning restore 0649

        public override void Activate(SinglePackPremiumFeaturesPopupView view)
        {
            Reparent(view.BackgroundRectTransform, _backgroundRectTransform);
            // The padding below reads this transform's size after it has been reparented.
            Reparent(view.FeaturesScrollRectTransform, _featureItemsRectTransform);
            RectOffset px = new RectOffset(FeatureItemsPadding.left, FeatureItemsPadding.right, FeatureItemsPadding.top,
                FeatureItemsPadding.bottom
            );
            // The padding centres one cell on the scroll axis. For example, an area 500 wide with
            // cells 300 wide gives a left and right padding of (500-300)/2 = 100, and a cell
            // larger than the area gives 0. The other axis keeps the serialized padding. The else
            // branch runs whenever horizontal scrolling is off, whatever ScrollVertically is set
            // to.
            if (ScrollHorizontally)
            {
                px.right = px.left =
                    Mathf.Max(0,
                        Mathf.FloorToInt((view.FeaturesScrollRectTransform.GetSize().x - FeatureItemsPrefferedSize.x) /
                                         2));
            }
            else
            {
                px.bottom = px.top =
                    Mathf.Max(0,
                        Mathf.FloorToInt((view.FeaturesScrollRectTransform.GetSize().y - FeatureItemsPrefferedSize.y) /
                                         2));
            }
            view.FeaturesLayout.padding = px;
            view.FeaturesLayout.spacing = FeatureItemsSpacing;
            view.FeaturesLayout.cellSize = FeatureItemsPrefferedSize;
            view.FeaturesLayout.constraint = FeatureItemsConstraint;
            view.FeaturesLayout.constraintCount = FeatureItemsContraintCount;
            // The scroll directions are set independently of the padding choice above.
            view.PremiumFeaturesScrollRect.horizontal = ScrollHorizontally;
            view.PremiumFeaturesScrollRect.vertical = ScrollVertically;
            Reparent(view.PurchasePremiumButtonRectTransform, _purchasePremiumButtonRectTransform);
            Reparent(view.FeatureDescriptionRectTransform, _featureDescriptionRectTransform);
            Reparent(view.FeatureNameRectTransform, _featureNameRectTransform);
            Reparent(view.PicturesSwitcherRectTransform, _picturesSwitcherRectTransform);
            Reparent(view.ClosePopupButtonRectTransform, _closePopupButtonRectTransform);
            Reparent(view.TitleRectTransform, _titleRectTransform);
            Reparent(view.SplitterRectTransform, _splitterRectTransform);
            // Alignment is applied to the texts after they have moved, so each panel can align the
            // name and description its own way.
            view.FeatureName.alignment = _featureNameAligment;
            view.FeatureDescription.alignment = _featureDescriptionAligment;
            // When the application isn't playing, only the layout changes apply and the scroll is
            // not refreshed.
            if (Application.isPlaying)
            {
                view.UpdateScroll();   
            }
        }
    }
}
