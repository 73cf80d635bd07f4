/*
 * Orders items by Date, smallest first when ascending; descending swaps the arguments rather than
 * negating the result.
 */
namespace Scripts.UI.Components.Sorting
{
    public class ItemsSorterByDate : ItemSorterBase<ISortableByDate>
    {
        public override ItemsSortingType SortingType => ItemsSortingType.ByDate;

        protected override int SortAscComparer(ISortableByDate lhs, ISortableByDate rhs)
        {
            return lhs.Date.CompareTo(rhs.Date);
        }

        protected override int SortDescComparer(ISortableByDate lhs, ISortableByDate rhs)
        {
            return rhs.Date.CompareTo(lhs.Date);
        }
    }
}
