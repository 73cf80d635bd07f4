/*
 * Holds one IItemsSorter per sorting type, collected from components on the same GameObject, and
 * tracks the current type and direction. Sort either flips the direction when the same type is
 * chosen again or switches to the new type with that sorter's default direction. Resort applies
 * the current choice again after the items change.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components.Sorting
{
    public class ItemsSortersManager : MonoBehaviour
    {
        [SerializeField]
        private ItemsSortingType _currentSortingType;
        [SerializeField]
        private bool _isSortingAsc;
        private readonly Dictionary<ItemsSortingType, IItemsSorter> _sortersByType 
            = new Dictionary<ItemsSortingType, IItemsSorter>();
        
        #region Unity Messages

        protected void Awake()
        {
            // Dictionary.Add throws if two sorter components report the same SortingType.
            var sorters = GetComponents<IItemsSorter>();
            foreach (var sorter in sorters)
            {
                _sortersByType.Add(sorter.SortingType, sorter);
            }
        }

        #endregion

        /// <summary>
        /// Unsorted is expected to have no sorter, so a missing sorter logs a warning only for
        /// other types.
        /// </summary>
        public void Resort()
        {
            if (_sortersByType.TryGetValue(_currentSortingType, out var sorter))
            {
                sorter.Sort(_isSortingAsc);
            }
            else if(_currentSortingType != ItemsSortingType.Unsorted)
                Log.Warning("Can't find sorter of type " + _currentSortingType);
        }

        /// <summary>
        /// Example: with ByName ascending, Sort(ByName) gives descending, and Sort(ByDate) then
        /// switches to ByDate with its IsDefaultSortAsc. A type with no registered sorter changes
        /// nothing.
        /// </summary>
        public void Sort(ItemsSortingType sortingType)
        {
            if (!_sortersByType.TryGetValue(sortingType, out var sorter))
            {
                if(_currentSortingType != ItemsSortingType.Unsorted)
                    Log.Warning("Can't find sorter of type " + sortingType);
                return;
            }

            if (_currentSortingType == sortingType)
            {
                // flip asc
                _isSortingAsc = !_isSortingAsc;
            }
            else
            {
                _currentSortingType = sortingType;
                _isSortingAsc = sorter.IsDefaultSortAsc;
            }

            // The direction is passed explicitly, so the sorter's own alternating flag does not
            // decide it.
            sorter.Sort(_isSortingAsc);
        }
    }
}
