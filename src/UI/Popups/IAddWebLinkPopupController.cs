/*
 * Web-link popup controller: URL, action button text and interactivity, plus callbacks for setup,
 * closing, URL edits, navigation and the action.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IAddWebLinkPopupController : IPopupController
    {
        string Url { get; }
        string ActionButtonText { get; }

        void OnViewInitialized();
        void OnBeforePopupClose();

        bool IsActionButtonInteractable { get; }
        void OnActionClicked();
        void OnUrlEdited(string url);    
        void OnNavigatedTo(string url);
    }
#pragma warning restore
}
