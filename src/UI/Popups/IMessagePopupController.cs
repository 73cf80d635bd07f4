/*
 * Popup controller supplying only message text.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IMessagePopupController : IPopupController
    {
        string MessageText { get; }
    }
#pragma warning restore
}
