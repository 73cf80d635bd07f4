/*
 * Radial popup controller for the tutorial. It shows the add child, delete, fold and edit node
 * buttons with their click handlers removed, and runs a callback supplied by the caller after the
 * base help handling.
 */
using System;
using System.Collections.Generic;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class TutorialNodeRadialPopup : NodeRadialPopupControllerBase
    {
        private readonly Action _callback;

        private RadialPopupViewBase _view;

        public TutorialNodeRadialPopup(NodeCore nodeCore, Action callback) : base(nodeCore)
        {
            _callback = callback;
        }

        protected override void PopulateButtons(List<MindMapActionButtonData> buttons)
        {
            MindMapActionButtonData addChildButton = AddChildNodeButton;
            MindMapActionButtonData deleteNodeButton = DeleteNodeButton;
            MindMapActionButtonData foldNodeButton = FoldNodeButton;
            MindMapActionButtonData editNodeButton = EditNodeButton;

            // The handlers are nulled so that the four buttons appear in the order added but do
            // nothing through OnClicked.
            addChildButton.OnClicked = null;
            deleteNodeButton.OnClicked = null;
            foldNodeButton.OnClicked = null;
            editNodeButton.OnClicked = null;

            buttons.Add(addChildButton);
            buttons.Add(deleteNodeButton);
            buttons.Add(foldNodeButton);
            buttons.Add(editNodeButton);
        }

        public override void OnShowHelpClicked()
        {
            base.OnShowHelpClicked();
            // The callback runs after the base help action; a null callback throws here.
            _callback();
        }

        public override string PopupName => "Tutorial Node Radial";
        public override Popups PopupType => Popups.PredefinedRadialPopup;

        public override PopupView View
        {
            get { return _view; }
            set { _view = value as RadialPopupViewBase; }
        }

        /// <summary>
        /// A new button is built on every read, with an icon, a localized action name and no
        /// handler.
        /// </summary>
        public override MindMapActionButtonData OptionsButtonData =>
            new MindMapActionButtonData(UiConfig[IconId.MoreFeatures], null)
            {
                ActionName = LocalizationManager["node_radial_popup_more_features"]
            };
    }
}
