/*
 * Arrow-editing menu controller: callbacks for the select, delete, one-way and two-way arrow
 * tools, removing every arrow, and node selection.
 */
using Scripts.MindMap.Layout;
using Scripts.UI.Components;

namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface IEditArrowsMenuController : IMenuController
    {
        void OnSelectNodeToolSelected();
        void OnDeleteToolSelected();

        void OnUnidirectionArrowToolSelected();
        void OnBidirectionalArrowToolSelected();

        void OnRemoveAllArrows();

        void OnNodeSelected(NodeCore nodeCore);
    }
#pragma warning restore
}
