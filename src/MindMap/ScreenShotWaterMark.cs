/*
 * Service that keeps a watermark label's text in the current language. Awake resolves the
 * localization manager, sets the text from the configured key and subscribes to language changes,
 * which re-read the same key. OnDestroy unsubscribes. ScreenShotManagerBase switches this object
 * on and off around captures.
 */
using System;
using Scripts.Localization;
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.MindMap
{
    public class ScreenShotWaterMark : MonoBehaviour, IService
    {
        [SerializeField]
        private TextMeshProUGUI _text;
        [SerializeField]
        private string _watermarkTextKey;

        public Type ServiceType
        {
            get { return GetType(); }
        }
        
        private LocalizationManager _localizationManager;
        
        private void Awake()
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _localizationManager.OnLanguageChangedEvent += OnLanguageChanged;
            _text.text = _localizationManager[_watermarkTextKey];
        }

        private void OnDestroy()
        {
            // Unsubscribes only if Awake got far enough to assign the manager.
            if(_localizationManager != null)
            {
                _localizationManager.OnLanguageChangedEvent -= OnLanguageChanged;
            }
        }

        private void OnLanguageChanged()
        {
            _text.text = _localizationManager[_watermarkTextKey];
        }
    }
}
