/*
 * Mind map popup controller exposing action button and selection item arrays.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IMindMapPopupController : IPopupController
    {
        MindMapActionButtonData[] ButtonsData { get; }
        MindMapSelectionItemData[] SelectionsData { get; }
    }
#pragma warning restore
}
