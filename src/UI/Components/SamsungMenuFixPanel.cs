/*
 * Shows exactly one of three panels for the device orientation: the right panel for LandscapeLeft,
 * the left panel for LandscapeRight, and the bottom panel for anything else. It is a service that
 * applies the current orientation in Awake. It then follows ScreenManager's orientation event
 * until it is destroyed.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
public class SamsungMenuFixPanel : CachedBehaviour, IService
{
    [SerializeField]
    private GameObject _bottomPanel;
    [SerializeField]
    private GameObject _leftPanel;
    [SerializeField]
    private GameObject _rightPanel;

    private ScreenManager _screenManager;

    public System.Type ServiceType
    {
        get
        {
            // Uses the runtime type, so a subclass such as SamsungPopupFixPanel reports its own
            // type, not this one.
            return this.GetType();
        }
    }
    
    protected void Awake()
    {
        _screenManager = ServiceLocator.Resolve<ScreenManager>();
        _screenManager.OnOrientationChange += OnScreenOrientationChanged;
        EnablePanel(_screenManager.Orientation);
    }

    protected void OnDestroy()
    {
        // Skips unsubscribing when Awake never resolved a ScreenManager.
        if (_screenManager != null)
        {
            _screenManager.OnOrientationChange -= OnScreenOrientationChanged;
        }
    }

    private void OnScreenOrientationChanged(DeviceOrientation deviceOrientation)
    {
        EnablePanel(deviceOrientation);
    }

    private void EnablePanel(DeviceOrientation deviceOrientation)
    {
        if (deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            _rightPanel.SetActive(true);
            _leftPanel.SetActive(false);
            _bottomPanel.SetActive(false);
        }
        else if (deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            _rightPanel.SetActive(false);
            _leftPanel.SetActive(true);
            _bottomPanel.SetActive(false);
        }
        else
        {
            _rightPanel.SetActive(false);
            _leftPanel.SetActive(false);
            _bottomPanel.SetActive(true);
        }
    }
}
}
