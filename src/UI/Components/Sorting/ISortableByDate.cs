/*
 * Cached behaviour that also exposes a date to sort by.
 */
using Scripts.Utils;
using System;

namespace Scripts.UI.Components.Sorting
{
#pragma warning disable
    public interface ISortableByDate : ICachedBehaviour
    {
        DateTime Date { get; }
    }
#pragma warning restore
}
