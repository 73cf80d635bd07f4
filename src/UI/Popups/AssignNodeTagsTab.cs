/*
 * Tag tab used while editing a node. It works on copies of the node's tags and of the tag
 * manager's dictionary, so selections, additions and local removals stay in this tab. Tags typed
 * in are created only locally and tracked in _newTags. Deleting a tag asks for confirmation and
 * runs a DeleteTagCommand only for tags that existed before.
 */
using System;
using Scripts.Localization;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.UI.Tabs;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class AssignNodeTagsTab : TagsTabController
    {
        /// <summary>
        /// Copy of the node's tags; callers read it after editing to get the chosen set.
        /// </summary>
        public readonly System.Collections.Generic.HashSet<string> ActiveTags;
        /// <summary>
        /// Names created in this tab. Deleting one of these skips the command, because the tag was
        /// not in the copied tag list.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> _newTags;

        private readonly PopupsManager _popupsManager;
        private readonly LocalizationManager _localizationManager;
        private readonly MindMapCommander _mindMapCommander;

        public AssignNodeTagsTab(LayoutNode node)
        {
            _mindMapCommander = ServiceLocator.Resolve<MindMapCommander>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();

            _popupsManager = ServiceLocator.Resolve<PopupsManager>();

            ActiveTags = new System.Collections.Generic.HashSet<string>(node.Tags);
            // Copy of the tag manager's dictionary, so adding or removing entries here leaves the
            // manager's own collection untouched.
            Tags = new System.Collections.Generic.Dictionary<string, NodeTag>(ServiceLocator.Resolve<TagsManager>().Tags);
            _newTags = new System.Collections.Generic.HashSet<string>();
        }

        public override bool ShowCrossButton => true;

        public override bool ShowTagCounter => false;

        public override bool IsTagSelected(string tagName)
        {
            return ActiveTags.Contains(tagName);
        }

        public override void OnSelected(NodeTag tag, bool isSelected)
        {
            // The contains checks make repeated select or deselect calls no-ops.
            if (isSelected && !ActiveTags.Contains(tag.Name))
            {
                ActiveTags.Add(tag.Name);
            }
            else if (!isSelected && ActiveTags.Contains(tag.Name))
            {
                ActiveTags.Remove(tag.Name);
            }
        }

        public override void OnCrossButtonClicked(NodeTag tag)
        {
            void DeleteTag()
            {
                // Tags that existed before go through the command. Every case then drops the tag
                // locally, including from the selection.
                if (!_newTags.Contains(tag.Name))
                {
                    var command = new DeleteTagCommand(tag);
                    _mindMapCommander.Execute(command);
                }

                Tags.Remove(tag.Name);
                _newTags.Remove(tag.Name);

                ActiveTags.Remove(tag.Name);
            }

            // Deletion is deferred to the confirmation popup, which receives DeleteTag as a
            // callback.
            var popup = new YesNoPopup(DeleteTag, null,
                _localizationManager.GetFormattedString("confirm_tag_deletion", tag.Name));

            _popupsManager.RequestShowPopup(popup);
        }

        public override void OnAddNewTag(string tagName)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                return;
            }

            // Empty names were already ignored above. An existing name is just selected in the
            // view and the selection; an unknown one becomes a new tag, selected at once and
            // marked as new.
            if (Tags.ContainsKey(tagName))
            {
                View.SetTagSelected(tagName, true);

                if (!ActiveTags.Contains(tagName))
                {
                    ActiveTags.Add(tagName);
                }
            }
            else
            {
                var tag = new NodeTag
                {
                    Name = tagName
                };

                ActiveTags.Add(tagName);
                _newTags.Add(tagName);

                Tags.Add(tag.Name, tag);
                View.OnNewTagAdded(tag, true);
            }
        }

        public override void OnBeforeTabOpen()
        {
        }

        public override void OnBeforeTabClose()
        {
        }

        public override void OnBeforeTerminate()
        {
        }
    }
}
