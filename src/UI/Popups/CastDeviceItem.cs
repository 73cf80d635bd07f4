/*
 * List entry for one cast device. Setup stores the device and shows its name, and a button click
 * raises OnClickedEvent with the item itself so a listener can read DeviceInfo.
 */
using System;
using Scripts.Cast;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class CastDeviceItem : MonoBehaviour
    {
        [SerializeField] private Button _button = null;
        [SerializeField] private TextMeshProUGUI _text = null;

        public CastDeviceInfo DeviceInfo { get; private set; }

        public event Action<CastDeviceItem> OnClickedEvent;

        protected void Awake()
        {
            _button.onClick.AddListener(OnClicked);
        }

        public void Setup(CastDeviceInfo castDeviceInfo)
        {
            DeviceInfo = castDeviceInfo;
            _text.text = castDeviceInfo.DeviceName;
        }

        protected void OnDestroy()
        {
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();
            }
        }

        private void OnClicked()
        {
            // With no subscribers, a click does nothing.
            if (OnClickedEvent != null)
            {
                OnClickedEvent(this);
            }
        }
    }
}
