/*
 * Radial popup for a node that offers four actions: add child, edit, delete and fold. It also has
 * a more-features button that turns off the simplified-menu preference and opens the full radial
 * popup for the same node.
 */
using System.Collections.Generic;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class SimplifiedNodeRadialMenu : NodeRadialPopupControllerBase
    {
        public SimplifiedNodeRadialMenu(NodeCore nodeCore) : base(nodeCore)
        {
        }

        protected override void PopulateButtons(List<MindMapActionButtonData> buttons)
        {
            buttons.Add(AddChildNodeButton);
            buttons.Add(EditNodeButton);
            buttons.Add(DeleteNodeButton);
            buttons.Add(FoldNodeButton);
        }

        public override string PopupName
        {
            get { return "Simplified Node Radial Popup"; }
        }

        public override Popups PopupType
        {
            get { return Popups.PredefinedRadialPopup; }
        }

        public override PopupView View { get; set; }

        public override MindMapActionButtonData OptionsButtonData
        {
            get
            {
                // A new button data object with a localized label is built on every read.
                var result = new MindMapActionButtonData(UiConfig[IconId.MoreFeatures], OnMoreFeatures, true)
                {
                    ActionName = LocalizationManager["node_radial_popup_more_features"]
                };
                return result;
            }
        }

        /// <summary>
        /// Closes this popup first, saves the preference so the simplified menu is no longer used,
        /// then requests a full NodeRadialPopup for the same node. View must be assigned.
        /// </summary>
        void OnMoreFeatures()
        {
            View.Close();
            UserSaveDataManager.UseSimplifiedNodeRadialMenu = false;
            var popup = new NodeRadialPopup(NodeCore);
            PopupsManager.RequestShowPopup(popup);
        }
    }
}
