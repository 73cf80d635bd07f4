/*
 * Cached behaviour that also exposes a name to sort by.
 */
using Scripts.Utils;

namespace Scripts.UI.Components.Sorting
{
#pragma warning disable
    public interface ISortableByName : ICachedBehaviour
    {
        string Name { get; }
    }
#pragma warning restore
}
