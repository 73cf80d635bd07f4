/*
 * Sort modes with fixed integer values; Unsorted is zero, so it is the default.
 */
namespace Scripts.UI.Components.Sorting
{
    public enum ItemsSortingType
    {
        Unsorted = 0,
        ByName = 1,
        ByDate = 2
    }
}
