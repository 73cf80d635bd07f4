/*
 * Supplies the yes/no popup for deleting a node: the message is the localized
 * "delete_node_popup_message" formatted with the node's text, the Yes action executes a
 * DeleteNodeCommand through MindMapCommander, and No and Terminate do nothing.
 */
using System;
using Scripts.Localization;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.UI.Popups;
using Scripts.Utils;

namespace Scripts.MindMap
{
    public class DeleteNodePopup: IYesNoPopupController
    {
        private readonly LayoutNode _node;
        private readonly MindMapCommander _commander;
        private readonly LocalizationManager _localizationManager;

        /// <summary>
        /// Services are resolved at construction, so MindMapCommander and LocalizationManager must
        /// already be registered in ServiceLocator.
        /// </summary>
        public DeleteNodePopup(LayoutNode layoutNode)
        {
            _commander = ServiceLocator.Resolve<MindMapCommander>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _node = layoutNode;
        }
        
        public string PopupName => "Delete Node Popup";

        public void Terminate()
        {
        }

        public Popups PopupType => Popups.YesNoPopup;

        public PopupView View { get; set; }

        public string MessageText
            => _localizationManager.GetFormattedString("delete_node_popup_message", _node.Text);

        public Action OnYesButtonAction => OnYesButton;

        public Action OnNoButtonAction => OnNoButton;

        private void OnYesButton()
        {
            _commander.Execute(new DeleteNodeCommand(_node));
        }

        private void OnNoButton()
        {
        }
    }
}
