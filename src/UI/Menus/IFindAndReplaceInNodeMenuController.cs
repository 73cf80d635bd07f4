/*
 * Menu controller owning find-and-replace and filter-by-tags tabs, a click handler for each, and a
 * premium-indicator flag for tags.
 */
using Scripts.UI.Tabs;

namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface IFindAndReplaceInNodeMenuController : IMenuController
    {
        FindAndReplaceTab FindAndReplaceTab { get; }
        FilterByTagsTab FilterByTagsTab { get; }

        void OnFindAndReplaceTabClicked();
        void OnFilterByTagsTabClicked();
        bool ShouldShowFilterByTagsPremiumIndicator { get; }
    }
#pragma warning restore
}
