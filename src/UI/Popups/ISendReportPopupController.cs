/*
 * Report popup controller with report and view-closed callbacks.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface ISendReportPopupController : IPopupController
    {
        void OnReport();
        void OnViewClosed();
    }
#pragma warning restore
}
