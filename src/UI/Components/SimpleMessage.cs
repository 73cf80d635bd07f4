/*
 * A single message banner registered as a service. Show sets a localized text from a key, and the
 * text is read again from that key whenever the language changes. An optional condition passed to
 * Show is polled every frame in Update and hides the message once it returns true. Hide only
 * deactivates the container and keeps both the key and the condition.
 */
using System;
using Scripts.Localization;
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class SimpleMessage : CachedBehaviour, IService
    {
        [SerializeField]
        private TextMeshProUGUI _label;

        [SerializeField]
        private GameObject _messageContainer;

        private Func<bool> _shouldHideMessage;
        private LocalizationManager _localizationManager;
        private string _textLocalizationKey;

        #region Unity Messages

        /// <summary>
        /// If Show has not supplied a key before Awake, the message starts hidden.
        /// </summary>
        private void Awake()
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();

            if (string.IsNullOrEmpty(_textLocalizationKey))
            {
                Hide();
            }
        }

        /// <summary>
        /// Relies on Awake having resolved _localizationManager, which Unity runs before the first
        /// OnEnable.
        /// </summary>
        private void OnEnable()
        {
            _localizationManager.OnLanguageChangedEvent += OnLocalizationChangedEvent;
        }

        private void OnDisable()
        {
            _localizationManager.OnLanguageChangedEvent -= OnLocalizationChangedEvent;
        }

        private void OnLocalizationChangedEvent()
        {
            if (!string.IsNullOrEmpty(_textLocalizationKey))
            {
                _label.text = _localizationManager[_textLocalizationKey];
            }
        }

        #endregion

        /// <summary>
        ///     Sets message text and shows message gameobject.
        /// </summary>
        /// <param name="localizationKey"></param>
        /// <param name="hideMessageCondition">It will constitly check whether message should be hidden.
        /// When condition is met message will be hidden.</param>
        public void Show(string localizationKey, Func<bool> hideMessageCondition = null)
        {
            // Show may be called before Awake runs, so the manager is also resolved here while it
            // is still null.
            _textLocalizationKey = localizationKey;
            _shouldHideMessage = hideMessageCondition;
            if (_localizationManager == null)
            {
                _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            }
            _label.text = _localizationManager[localizationKey];
            _messageContainer.SetActive(true);
        }

        public void Hide()
        {
            _messageContainer.SetActive(false);
        }

        /// <summary>
        /// Runs every frame while the component is enabled, even after Hide, as long as a condition
        /// is set.
        /// </summary>
        public void Update()
        {
            if (_shouldHideMessage != null && _shouldHideMessage())
            {
                Hide();
            }
        }
        
        #region IService
        
        /// <summary>
        /// Reports the runtime type, so a subclass registers under its own type.
        /// </summary>
        public Type ServiceType => GetType();
        
        #endregion
    }
}
