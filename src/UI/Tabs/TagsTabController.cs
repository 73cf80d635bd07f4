/*
 * Contract between a tag-list view and its logic. The controller supplies the tag dictionary, the
 * selection and the display flags, and it receives tag clicks, cross-button clicks and typed tag
 * names. Tags and SelectedTags have protected setters, so a subclass may assign them or override
 * the getters.
 */
using Scripts.MindMap.Data;
using Scripts.UI.Menus;
using System.Collections.Generic;

namespace Scripts.UI.Tabs
{
    public abstract class TagsTabController : TabController<TagsTabView>
    {
        public virtual Dictionary<string, NodeTag> Tags { get; protected set; }

        public virtual HashSet<string> SelectedTags { get; protected set; }

        public abstract bool ShowCrossButton { get; }

        public abstract bool ShowTagCounter { get; }

        public abstract bool IsTagSelected(string tagName);

        public abstract void OnSelected(NodeTag tag, bool isSelected);

        public abstract void OnCrossButtonClicked(NodeTag tag);

        public abstract void OnAddNewTag(string tagName);
    }
}
