/*
 * Data for one selection item in the mind map popup, with its sorting position.
 */
using Scripts.UI.Components;

namespace Scripts.UI.Popups
{
    public class MindMapSelectionItemData
    {
        public string SelectionText;
        public SelectItemButtonData[] ButtonsData;
        public int SortingId;
    }
}
