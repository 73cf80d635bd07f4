/*
 * Base for sorters that reorder the TSortable components found under this object by setting their
 * sibling indices. Subclasses supply the two comparers. The parameterless Sort alternates
 * direction on each call, starting again from _sortAscDefault every time the component is enabled.
 */
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components.Sorting
{
    public abstract class ItemSorterBase<TSortable> : CachedBehaviour, IItemsSorter where TSortable : ICachedBehaviour
    {
        [SerializeField]
        private bool _sortAscDefault = true;

        private bool _sortAsc;

        public abstract ItemsSortingType SortingType { get; }
        protected abstract int SortAscComparer(TSortable lhs, TSortable rhs);
        protected abstract int SortDescComparer(TSortable lhs, TSortable rhs);

        #region Unity Messages

        protected void OnEnable()
        {
            _sortAsc = _sortAscDefault;
        }

        #endregion
        
        public void Sort()
        {
            Sort(_sortAsc);
        }

        public bool IsDefaultSortAsc => _sortAscDefault;

        public void Sort(bool asc)
        {
            // GetComponentsInChildren also searches this object itself; with no matches a warning
            // is logged and both order and direction stay unchanged.
            var itemsArray = new List<TSortable>(GetComponentsInChildren<TSortable>());
            if (itemsArray.Count == 0)
            {
                Log.Warning("Can't find items of type " + typeof(TSortable) + " to sort them.");
                return;
            }

            if (asc)
                itemsArray.Sort(SortAscComparer);
            else
                itemsArray.Sort(SortDescComparer);

            var index = 0;
            // SetSiblingIndex works within each item's own parent, so the order only has meaning
            // when the items are siblings.
            foreach (var sortableItem in itemsArray)
                sortableItem.CachedTransform.SetSiblingIndex(index++);

            // The next parameterless Sort goes the other way: an ascending sort now means a
            // descending one next.
            _sortAsc = !asc;
        }
    }
}
