/*
 * Feedback popup controller with satisfied, unsatisfied and view-closed callbacks.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IFeedbackPopupController : IPopupController
    {
        void OnSatisfied();
        void OnUnsatisfied();
        void OnViewClosed();
    }
#pragma warning restore
}
