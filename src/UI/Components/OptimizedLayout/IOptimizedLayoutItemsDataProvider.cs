/*
 * Callback through which a provider fills a given layout item.
 */
namespace Scripts.UI.Components.OptimizedLayout
{
#pragma warning disable
    public interface IOptimizedLayoutItemsDataProvider
    {
        void ProvideDataForItem(IOptimizedLayoutItem item);
    }
#pragma warning restore
}
