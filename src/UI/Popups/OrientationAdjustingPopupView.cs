/*
 * Base for popups that hold one landscape and one portrait panel and show only the one that fits
 * the screen. Initialize hides both panels and picks one. Later resolution and device orientation
 * changes pick again. EnablePanel hides the current panel, shows and activates the new one with
 * this view, and records it as ActivePanel. Both selection paths compare width with height, so a
 * square screen gets the portrait panel.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
	public abstract class OrientationAdjustingPopupView<TPopupView, TPopupPanel> : PopupView 
        where TPopupView : PopupView
        where TPopupPanel : PopupPanel<TPopupView>
    {
        [SerializeField] protected TPopupPanel LandscapePanel;
        [SerializeField] protected TPopupPanel PortraitPanel;

        /// <summary>
        /// Null until the first EnablePanel call, which is why EnablePanel checks it before hiding.
        /// </summary>
        protected TPopupPanel ActivePanel;

        public override void Initialize()
        {
            LandscapePanel.Hide();
            PortraitPanel.Hide();

            SelectPanelBasedOnOrientation(UnityEngine.Input.deviceOrientation);
        }

        public override void OnResolutionChanged(Vector2 newResolution)
        {
            base.OnResolutionChanged(newResolution);

            // this is another option to adjusting either landscape or portrait view. If using  only this
            // event then we will get issues on devices that don't support device orientation events
            SelectPanelBasedOnResolution(newResolution);
        }

        public override void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
        {
            base.OnDeviceOrientationChanged(newOrientation);

            SelectPanelBasedOnOrientation(newOrientation);
        }

        /// <summary>
        /// Re-enabling the panel that is already active hides it and then shows and activates it
        /// again.
        /// </summary>
        private void EnablePanel(TPopupPanel panel)
        {
            if (ActivePanel != null)
                ActivePanel.Hide();

            panel.Show();
            // The `as` cast passes null if this view is not a TPopupView.
            panel.Activate(this as TPopupView);
            ActivePanel = panel;
        }

        /// <summary>
        /// The choice comes from Screen.width and Screen.height; the orientation argument is not
        /// read.
        /// </summary>
        private void SelectPanelBasedOnOrientation(DeviceOrientation orientation)
        {
            // Example: a 1920x1080 screen gets the landscape panel, while 1080x1920 or 1000x1000
            // gets the portrait panel.
            EnablePanel(Screen.width > Screen.height ? LandscapePanel : PortraitPanel);
        }

        private void SelectPanelBasedOnResolution(Vector2 resolution)
        {
            // Uses the resolution reported by the event rather than reading Screen.
            EnablePanel(resolution.x > resolution.y ? LandscapePanel : PortraitPanel);
        }
    }
}
