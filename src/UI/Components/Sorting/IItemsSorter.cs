/*
 * Sorter contract: its sorting type, default direction, and an ascending-or-descending sort call.
 */
namespace Scripts.UI.Components.Sorting
{
#pragma warning disable
    public interface IItemsSorter
    {
        ItemsSortingType SortingType { get; }
        bool IsDefaultSortAsc { get; }

        void Sort(bool isAsc);
    }
#pragma warning restore
}
