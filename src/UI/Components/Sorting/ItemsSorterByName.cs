/*
 * Orders items by Name with an ordinal, case-insensitive comparison, so "apple" and "Apple"
 * compare equal and characters order by code rather than by culture.
 */
using System;

namespace Scripts.UI.Components.Sorting
{
    public class ItemsSorterByName : ItemSorterBase<ISortableByName>
    {
        public override ItemsSortingType SortingType => ItemsSortingType.ByName;
        
        protected override int SortAscComparer(ISortableByName lhs, ISortableByName rhs)
        {
            return string.Compare(lhs.Name, rhs.Name, StringComparison.OrdinalIgnoreCase);
        }

        protected override int SortDescComparer(ISortableByName lhs, ISortableByName rhs)
        {
            return string.Compare(rhs.Name, lhs.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
