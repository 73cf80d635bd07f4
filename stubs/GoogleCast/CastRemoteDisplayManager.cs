// Stand-in for the Google Cast Remote Display plug-in (stubs/GoogleCast): finds no cast devices until a test adds one (stand-in-only: AddDevice); selecting a found device starts a session on the next frame.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Google.Cast.RemoteDisplay
{
    public class CastDevice
    {
        public CastDevice(string deviceId, string deviceName)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
        }

        public string DeviceId { get; private set; }
        public string DeviceName { get; private set; }
    }

    public class CastError
    {
        public CastError(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class CastRemoteDisplayEvent : UnityEvent<CastRemoteDisplayManager>
    {
    }

    public class CastRemoteDisplayManager : MonoBehaviour
    {
        public CastRemoteDisplayEvent CastDevicesUpdatedEvent = new CastRemoteDisplayEvent();
        public CastRemoteDisplayEvent RemoteDisplaySessionStartEvent = new CastRemoteDisplayEvent();
        public CastRemoteDisplayEvent RemoteDisplaySessionEndEvent = new CastRemoteDisplayEvent();
        public CastRemoteDisplayEvent RemoteDisplayErrorEvent = new CastRemoteDisplayEvent();

        private readonly List<CastDevice> _devices = new List<CastDevice>();
        private CastError _lastError;
        private bool _isCasting;
        private string _connectingDeviceId;

        /// <summary>
        /// The texture is only stored: nothing is rendered or sent anywhere. The plug-in shows this
        /// texture on the cast device during a session.
        /// </summary>
        public Texture RemoteDisplayTexture { get; set; }

        public IList<CastDevice> GetCastDevices()
        {
            return _devices.AsReadOnly();
        }

        public bool IsCasting()
        {
            return _isCasting;
        }

        public CastError GetLastError()
        {
            return _lastError;
        }

        public void SelectCastDevice(string deviceId)
        {
            if (_devices.Find(device => device.DeviceId == deviceId) == null)
            {
                _lastError = new CastError("Cast device not found: " + deviceId);
                RemoteDisplayErrorEvent.Invoke(this);
                return;
            }
            // The device answers later: the session starts on the next frame.
            _connectingDeviceId = deviceId;
        }

        protected void Update()
        {
            if (_connectingDeviceId == null)
            {
                return;
            }
            _connectingDeviceId = null;
            _isCasting = true;
            RemoteDisplaySessionStartEvent.Invoke(this);
        }

        public void StopRemoteDisplaySession()
        {
            _connectingDeviceId = null;
            if (!_isCasting)
            {
                return;
            }
            _isCasting = false;
            RemoteDisplaySessionEndEvent.Invoke(this);
        }

        /// <summary>Stand-in-only: a cast device appears on the network.</summary>
        public void AddDevice(string deviceId, string deviceName)
        {
            _devices.Add(new CastDevice(deviceId, deviceName));
            CastDevicesUpdatedEvent.Invoke(this);
        }
    }
}
