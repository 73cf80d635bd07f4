/*
 * Popup controller supplying a title and message text.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IDescriptionPopupController : IPopupController
    {
        string MessageText { get; }
        string TitleText { get; }
    }
#pragma warning restore
}
