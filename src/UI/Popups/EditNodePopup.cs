/*
 * Controls the popup that edits a node's text, memo and tags, and remembers which tab was open so
 * a re-initialized view returns to the tags tab. Confirming compares the view's text and memo and
 * the tags tab's active set with the node. Only on a difference does it execute an edit command on
 * a cloned node, and the view is closed in both cases.
 */
using System.Collections.Generic;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.UI.Tabs;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class EditNodePopup : IEditNodePopupController
    {
        public virtual string PopupName => "Edit Node Popup";

        public void Terminate()
        {
        }

        public Popups PopupType => Popups.EditNodePopup;

        public PopupView View
        {
            get => EditNodeView;
            set => EditNodeView = value as EditNodePopupView;
        }

        public TagsTabController TagsTabController { get; private set; }

        public LayoutNode Node { get; protected set; }

        protected readonly MindMapCommander Commander;

        protected EditNodePopupView EditNodeView;
        bool _isLastTabTags;


        /// <summary>
        /// For subclasses, which must set Node and call Init themselves before the view uses
        /// TagsTabController.
        /// </summary>
        protected EditNodePopup()
        {
            Commander = ServiceLocator.Resolve<MindMapCommander>();
        }
                
        public EditNodePopup(LayoutNode node)
        {
            Node = node;
            Init();
            Commander = ServiceLocator.Resolve<MindMapCommander>();
        }

        public void OnInitialized()
        {
            if (_isLastTabTags)
            {
                EditNodeView.OpenTagsTab();
            }
        }

        public void OnNameAndDescriptionTabOpened()
        {
            _isLastTabTags = false;
        }

        public void OnTagsTabOpened()
        {
            _isLastTabTags = true;
        }

        public virtual void OnTextInputSelected(string text)
        {
        }

        public void OnCancel()
        {
            EditNodeView.Close();
        }
        
        public virtual void OnConfirm()
        {
            // The tags controller is created in Init as an AssignNodeTagsTab, and its ActiveTags
            // set is compared with the node's tags regardless of order.
            HashSet<string> activeTags = (TagsTabController as AssignNodeTagsTab).ActiveTags;
            if (EditNodeView.NodeText != Node.Text 
                || EditNodeView.MemoText != Node.Memo || !Node.Tags.SetEquals(activeTags))
            {
                // For example, changing only the memo still clones the whole node, so the command
                // receives the old and new node in full.
                LayoutNode newNode = Node.Clone();
                newNode.Text = EditNodeView.NodeText;
                newNode.Memo = EditNodeView.MemoText;
                EditNodeView.Close();
            
                // it's important to refresh tags before submitting a command
                newNode.Tags = activeTags;

                var command = new EditNodeCommand(Node, newNode);
                Commander.Execute(command);
            }
            else
            {
                EditNodeView.Close();
            }
        }

        protected void Init()
        {
            TagsTabController = new AssignNodeTagsTab(Node);
        }
    }
}
