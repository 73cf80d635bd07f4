/*
 * Wraps CastRemoteDisplayManager as a service that keeps the discovered device list and starts and
 * stops a remote display session. Selecting a device creates a landscape and a portrait render
 * texture, hands both to GoogleCastRenderer to fill each frame, and points the remote display at
 * the one that matches the current orientation. Orientation changes swap the texture. Stopping, a
 * session end or an error destroys the textures and disables the renderer; session end and error
 * also clear the selection. The cast manager's listeners, registered in Awake, rebuild the device
 * list on each update and raise this class's events to subscribers.
 */
using Google.Cast.RemoteDisplay;
using Scripts.Utils;
using System;
using UnityEngine;

namespace Scripts.Cast
{
    /// <summary>
    /// code sample from: https://developers.google.com/cast/docs/chromecast_unity_2017#transmitting_a_remote_display_session
    /// </summary>
    [RequireComponent(typeof(CastRemoteDisplayManager))]
    public class GoogleCastManager : MonoBehaviour, IService
    {
        public event Action OnConnectedToCastDeviceEvent;
        public event Action OnAvailableCastDevicesUpdatedEvent;
        public event Action OnCastSessionStoppedEvent;

        public CastDeviceInfo SelectedCastDeviceInfo { get; private set; }
        public Type ServiceType
        {
            // The service is registered under its concrete type.
            get { return GetType(); }
        }
        public bool IsCasting
        {
            get { return _castRemoteDisplayManager.IsCasting(); }
        }
        public int AvailableDevicesCount
        {
            // Reads 0 until the first device update arrives.
            get { return _castDevicesInfo != null ? _castDevicesInfo.Length : 0; }
        }
        public string LearnMoreUrl
        {
            get { return _learnMoreUrl; }
        }

        [SerializeField]
        private string _learnMoreUrl = "http://www.chromecast.com/tv";

        private CastRemoteDisplayManager _castRemoteDisplayManager;
        private CastDeviceInfo[] _castDevicesInfo;
        private EventDispatcher _eventDispatcher;
        private GoogleCastRenderer _googleCastRenderer;
        private RenderTexture _portraitCastOutput;
        private RenderTexture _landscapeCastOutput;
        private ScreenManager _screenManager;

        protected void Awake()
        {
            _screenManager = ServiceLocator.Resolve<ScreenManager>();
            _screenManager.OnOrientationChange += OnDeviceOrientationChanged;

            _castRemoteDisplayManager = GetComponent<CastRemoteDisplayManager>();
            _castRemoteDisplayManager.CastDevicesUpdatedEvent.AddListener(OnDevicesUpdated);
            _castRemoteDisplayManager.RemoteDisplayErrorEvent.AddListener(OnRemoteDisplayError);
            _castRemoteDisplayManager.RemoteDisplaySessionStartEvent.AddListener(OnRemoteDisplaySessionStarted);
            _castRemoteDisplayManager.RemoteDisplaySessionEndEvent.AddListener(OnRemoteDisplaySessionEnded);

            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _eventDispatcher.OnUserClosingApp += OnUserClosingApp;

            _googleCastRenderer = ServiceLocator.Resolve<GoogleCastRenderer>();
        }

        private void CreateRenderTextures()
        {
            // The landscape texture swaps the screen's width and height. A 1080x1920 portrait
            // screen gives a 1920x1080 landscape texture and a 1080x1920 portrait texture, neither
            // with a depth buffer.
            _landscapeCastOutput = new RenderTexture(Screen.height, Screen.width, 0);
            _portraitCastOutput = new RenderTexture(Screen.width, Screen.height, 0);

            // The renderer copies into both textures every frame, so both must exist while it is
            // enabled.
            _googleCastRenderer.LandscapeTexture = _landscapeCastOutput;
            _googleCastRenderer.PortraitTexture = _portraitCastOutput;
        }

        private void DestroyRenderTextures()
        {
            // The two textures are created together, so checking one tells whether there is
            // anything to release.
            if (_landscapeCastOutput == null)
            {
                return;
            }

            _landscapeCastOutput.DiscardContents();
            _portraitCastOutput.DiscardContents();

            Destroy(_landscapeCastOutput);
            Destroy(_portraitCastOutput);
        }

        private void OnDeviceOrientationChanged(DeviceOrientation deviceOrientation)
        {
            UpdateCastOutput(deviceOrientation);
        }

        private void UpdateCastOutput(DeviceOrientation orientation)
        {
            // Every orientation other than the two landscape ones, including face up, face down
            // and unknown, uses the portrait texture.
            bool isLandscape = orientation == DeviceOrientation.LandscapeLeft || orientation == DeviceOrientation.LandscapeRight;
            _castRemoteDisplayManager.RemoteDisplayTexture = isLandscape ? _landscapeCastOutput : _portraitCastOutput;
        }

        protected void OnDestroy()
        {
            if (_screenManager != null)
            {
                _screenManager.OnOrientationChange -= OnDeviceOrientationChanged;
            }

            if (_castRemoteDisplayManager != null)
            {
                // RemoveAllListeners clears every listener on these events, not only the ones
                // added in Awake.
                _castRemoteDisplayManager.CastDevicesUpdatedEvent.RemoveAllListeners();
                _castRemoteDisplayManager.RemoteDisplayErrorEvent.RemoveAllListeners();
                _castRemoteDisplayManager.RemoteDisplaySessionStartEvent.RemoveAllListeners();
                _castRemoteDisplayManager.RemoteDisplaySessionEndEvent.RemoveAllListeners();
            }

            if (_eventDispatcher != null)
            {
                _eventDispatcher.OnUserClosingApp -= OnUserClosingApp;
            }

            DestroyRenderTextures();
        }

        public void SelectCastDevice(CastDeviceInfo castDeviceInfo)
        {
            // Textures are made and the output texture is chosen before the device is selected, so
            // the display has a target when the session begins.
            CreateRenderTextures();

            UpdateCastOutput(_screenManager.Orientation);

            SelectedCastDeviceInfo = castDeviceInfo;
            _castRemoteDisplayManager.SelectCastDevice(castDeviceInfo.DeviceId);
            _googleCastRenderer.IsEnabled = true;
        }

        public void StopCastSession()
        {
            // The renderer keeps its texture references after this, but IsEnabled is set to false
            // just after, so OnPostRender returns before using them.
            DestroyRenderTextures();

            _googleCastRenderer.IsEnabled = false;
            _castRemoteDisplayManager.StopRemoteDisplaySession();
        }

        public bool IsDeviceValid(CastDeviceInfo castDeviceInfo)
        {
            // Matches by DeviceId only. The result is false until a device list has been received.
            return _castDevicesInfo != null && Array.Find(_castDevicesInfo, info => info.DeviceId == castDeviceInfo.DeviceId) != null;
        }

        public CastDeviceInfo[] GetDevicesInfo()
        {
            // Returns the stored array itself, which is null before the first device update.
            return _castDevicesInfo;
        }

        private void OnUserClosingApp()
        {
            // Stops only an active session; its end then goes through OnRemoteDisplaySessionEnded.
            if (IsCasting == true)
            {
                _castRemoteDisplayManager.StopRemoteDisplaySession();
            }
        }

        private void OnRemoteDisplaySessionEnded(CastRemoteDisplayManager castRemoteDisplayManager)
        {
            DestroyRenderTextures();

            SelectedCastDeviceInfo = null;
            _googleCastRenderer.IsEnabled = false;

            // Raised only when there are subscribers.
            if (OnCastSessionStoppedEvent != null)
            {
                OnCastSessionStoppedEvent();
            }
        }

        private void OnRemoteDisplaySessionStarted(CastRemoteDisplayManager castRemoteDisplayManager)
        {
            if (OnConnectedToCastDeviceEvent != null)
            {
                OnConnectedToCastDeviceEvent();
            }
        }

        private void OnRemoteDisplayError(CastRemoteDisplayManager castRemoteDisplayManager)
        {
            DestroyRenderTextures();

            SelectedCastDeviceInfo = null;
            _googleCastRenderer.IsEnabled = false;
            // Unlike a session end, an error does not raise OnCastSessionStoppedEvent; it only
            // cleans up and logs the message.
            Log.Error(castRemoteDisplayManager.GetLastError().Message);
        }

        private void OnDevicesUpdated(CastRemoteDisplayManager remoteDisplayManager)
        {
            var castDevices = remoteDisplayManager.GetCastDevices();
            // Each update replaces the whole array with a fresh snapshot of the devices now
            // reported.
            _castDevicesInfo = new CastDeviceInfo[castDevices.Count];

            for(int i = 0; i < castDevices.Count; ++i)
            {
                var device = castDevices[i];
                var deviceInfo = new CastDeviceInfo
                {
                    DeviceId = device.DeviceId,
                    DeviceName = device.DeviceName
                };
                _castDevicesInfo[i] = deviceInfo;
            }

            if (OnAvailableCastDevicesUpdatedEvent != null)
            {
                OnAvailableCastDevicesUpdatedEvent();
            }
        }
    }
}
