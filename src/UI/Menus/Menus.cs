/*
 * Menu identifiers with explicit integer values, so each member keeps its number if members are
 * reordered; the values skip 1 and run from 0 to 13.
 */
using Scripts.UI.Tabs;

namespace Scripts.UI.Menus
{
#pragma warning disable
    public enum Menus
    {
        // ReSharper disable InconsistentNaming
        MindMapsList = 0,
        EditMindMap = 2,
        Share = 3,
        FindInNode = 4,
        Find = 5,
        StickToCamera = 6,
        LinkNodes = 7,
        SelectNodeCustomColor = 8,
        EditArrowsMenu = 9,
        LoadingMindMap = 10,
        FilteredNodes = 11,
        ImportMindMap = 12,
        Hyperlinks = 13
        // ReSharper restore InconsistentNaming
    }
#pragma warning restore
}
