/*
 * Shows one of two layout panels, landscape or portrait, for a menu view and keeps that choice in
 * step with the screen. Initialize and the resolution and orientation callbacks all go through
 * EnablePanel. EnablePanel hides the current panel, shows the chosen one, hands it this view and
 * records it in ActiveMenuPanel.
 */
using UnityEngine;

namespace Scripts.UI.Menus
{
    public abstract class OrientationAdjustingMenuView<TMenuView, TMenuPanel> : MenuView
        where TMenuView : MenuView
        where TMenuPanel : MenuPanel<TMenuView>
    {
        [SerializeField]
        protected TMenuPanel LandscapeMenuPanel;
        
        [SerializeField]
        protected TMenuPanel PortraitMenuPanel;

        protected TMenuPanel ActiveMenuPanel;

        public override void Initialize()
        {
            // Both panels are hidden first so that only the one EnablePanel picks ends up visible.
            // On a first call ActiveMenuPanel is still null, so EnablePanel has nothing of its own
            // to hide.
            LandscapeMenuPanel.Hide();
            PortraitMenuPanel.Hide();
            SelectPanelBasedOnOrientation(UnityEngine.Input.deviceOrientation);
        }

        public override void OnResolutionChanged(Vector2 newResolution)
        {
            base.OnResolutionChanged(newResolution);
            SelectPanelBasedOnResolution(newResolution);
        }

        public override void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
        {
            base.OnDeviceOrientationChanged(newOrientation);
            SelectPanelBasedOnOrientation(newOrientation);
        }

        private void EnablePanel(TMenuPanel panel)
        {
            if (ActiveMenuPanel != null)
            {
                ActiveMenuPanel.Hide();
            }

            panel.Show();
            panel.Activate(this as TMenuView);
            // Recorded after Show and Activate so the next switch knows which panel to hide.
            ActiveMenuPanel = panel;
        }

        private void SelectPanelBasedOnOrientation(DeviceOrientation orientation)
        {
            // The pick comes from the current Screen width and height, so a square screen, where
            // width equals height, gets the portrait panel.
            EnablePanel(Screen.width > Screen.height ? LandscapeMenuPanel : PortraitMenuPanel);
        }

        private void SelectPanelBasedOnResolution(Vector2 resolution)
        {
            // Same rule on the reported size: 1920 by 1080 picks landscape, while 1080 by 1080 or
            // 1080 by 1920 picks portrait.
            EnablePanel(resolution.x > resolution.y ? LandscapeMenuPanel : PortraitMenuPanel);
        }
    }
}
