/*
 * Builds the add-child dialog on top of the shared node editor. A new layout node gets the
 * localized default name, and the first focus of the text field empties it. Confirming copies the
 * edited text, memo and chosen tags into the node and runs an add-child command for the stored
 * parent.
 */
using Scripts.Localization;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.UI.Tabs;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class AddChildNodePopup : EditNodePopup
    {
        private readonly LayoutNode _parent;
        private readonly LocalizationManager _localizationManager;
        private readonly MindMapLayoutManager _mindMapLayoutManager;

        /// <summary>
        /// Stops the default name from being wiped again after the first focus, so later edits
        /// survive reselecting the field.
        /// </summary>
        private bool isInputCleared = false;

        public AddChildNodePopup(LayoutNode parent)
        {
            _parent = parent;

            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();

            Node = _mindMapLayoutManager.CreateLayoutNode();
            Node.Text = _localizationManager["default_node_name"];

            Init();
        }

        public override string PopupName => "Add Child Node";

        public override void OnTextInputSelected(string text)
        {
            base.OnTextInputSelected(text);

            if (!isInputCleared)
            {
                EditNodeView.NodeText = string.Empty;
                isInputCleared = true;
            }
        }

        public override void OnConfirm()
        {
            Node.Text = EditNodeView.NodeText;
            Node.Memo = EditNodeView.MemoText;
            EditNodeView.Close();

            // The cast throws if the tab is of another type; the tab's ActiveTags set is handed to
            // the node as its tags.
            Node.Tags = ((AssignNodeTagsTab)TagsTabController).ActiveTags;

            var command = new AddChildNodeCommand(_parent, Node);

            Commander.Execute(command);
        }
    }
}
