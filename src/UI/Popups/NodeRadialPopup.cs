/*
 * Full node radial menu that gives the base controller thirteen action buttons for one node, in
 * the order added below. It also supplies an options button that switches to the simplified menu.
 * Choosing that option closes this popup and saves the simplified-menu preference in user save
 * data. It then asks the popups manager to show a SimplifiedNodeRadialMenu for the same node.
 */
using System.Collections.Generic;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class NodeRadialPopup : NodeRadialPopupControllerBase
    {
        public NodeRadialPopup(NodeCore nodeCore) : base(nodeCore)
        {
        }

        /// <summary>
        /// Called from the base constructor before this constructor's body runs, so it can rely
        /// only on state that the base class has already set up.
        /// </summary>
        protected override void PopulateButtons(List<MindMapActionButtonData> buttons)
        {
            buttons.Add(AddChildNodeButton);
            buttons.Add(NodeImageButton);
            buttons.Add(JumpLinkButton);
            buttons.Add(FoldNodeButton);
            buttons.Add(PasteButton);
            buttons.Add(CutNodeButton);
            buttons.Add(CopyButton);
            buttons.Add(EditHyperlinksButton);
            buttons.Add(EditArrowsButton);
            buttons.Add(DeleteNodeButton);
            buttons.Add(StickToCameraButton);
            buttons.Add(SelectNodeCustomColorButton);
            buttons.Add(EditNodeButton);
        }

        public override string PopupName
        {
            get { return "Node Radial Popup"; }
        }

        public override Popups PopupType
        {
            get { return Popups.DynamicRadialPopup; }
        }

        public override PopupView View
        {
            get;
            set;
        }

        /// <summary>
        /// A new button data object is built on each read, with its icon and label looked up again
        /// each time.
        /// </summary>
        public override MindMapActionButtonData OptionsButtonData
        {
            get
            {
                var buttonData = new MindMapActionButtonData(UiConfig[IconId.LessFeatures], OnLessFeatures, true)
                {
                    ActionName = LocalizationManager["node_radial_popup_simplify_menu"]
                };
                return buttonData;
            }
        }

        private void OnLessFeatures()
        {
            // The radial popup closes first, and only then are the preference saved and the
            // replacement requested.
            View.Close();

            UserSaveDataManager.UseSimplifiedNodeRadialMenu = true;

            var popup = new SimplifiedNodeRadialMenu(NodeCore);
            PopupsManager.RequestShowPopup(popup);
        }
    }
}
