/*
 * Forwards the initialize and close calls of the finding-devices view to its controller, which
 * starts and stops the timed search.
 */
namespace Scripts.UI.Popups
{
    public class FindingCastDevicesPopupView : PopupView
    {
        private IFindingCastDevicesPopupController _controller;
        public override IPopupController Controller 
        {
            get => _controller;
            set => _controller = value as IFindingCastDevicesPopupController;
        }

        public override Popups PopupType => Popups.FindingCastDevices;

        public override void Initialize()
        {
            // The controller is null when none was set or it was of another type; the view then
            // only shows or closes.
            if (_controller != null)
            {
                _controller.OnViewInitialized();
            }
        }

        public override void Close()
        {
            if (_controller != null)
            {
                _controller.OnViewClose();
            }
            
            base.Close();
        }
    }
}
