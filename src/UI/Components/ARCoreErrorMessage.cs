/*
 * Shows an animated ARCore error popup whose title and text follow the current ARCore session
 * status. For some statuses it also offers a switch to the VR canvas or a request to install
 * ARCore. Awake resolves the localization, camera and ARCore manager services and wires both
 * buttons. Update then polls Session.Status every frame, picks localized strings and decides which
 * panels should be visible. An error must last _delayBeforeShow real-time seconds before Show
 * fires the animator's Show trigger, and Hide fires Hide once the error clears. OnEnable resets
 * the animator and timing state so each enable starts hidden.
 */
using GoogleARCore;
using Scripts.ARCoreExtensions;
using Scripts.Localization;
using Scripts.Utils;
using Scripts.Utils.ARCore;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    /// <summary>
    /// Represent A basic error message with animator.
    /// </summary>
    [RequireComponent(typeof(Animator))]
	public class ARCoreErrorMessage : CachedBehaviour, IService
	{
        /// <summary>
        /// Seconds of unscaled real time an error status must last before the popup appears. With
        /// the default 1, a status first seen at 10.0 shows once realtimeSinceStartup passes 11.0.
        /// </summary>
        [SerializeField]
        private float _delayBeforeShow = 1f;
        [SerializeField]
        private TextMeshProUGUI _errorMessageTitle;
        [SerializeField]
	    private TextMeshProUGUI _errorMessageText;
        [SerializeField]
        private TextMeshProUGUI _downloadArCoreButtonText;
        [SerializeField]
        private TextMeshProUGUI _vrCanvasButtonText;

	    [SerializeField] 
        private GameObject _vrCanvasPanel;
        [SerializeField] 
        private GameObject _getInOnGooglePlayPanel;
	    [SerializeField]
	    private Button _vrCanvasButton;
        [SerializeField]
        private Button _downloadARCoreButton;

	    /// <summary>
	    /// These are localization keys read through LocalizationManager's indexer, not displayed
	    /// text. Each session error has a title and description pair.
	    /// </summary>
	    private const string FailedToConnectErrorTitle = "arcore_error_message_popup_title_failed_to_connect";
	    private const string FailedToConnectErrorMessage = "arcore_error_message_popup_description_failed_to_connect";
	    private const string DeviceNotSupportedErrorTitle = "arcore_error_message_popup_title_device_not_supported";
	    private const string DeviceNotSupportedErrorMessage = "arcore_error_message_popup_description_device_not_supported";
	    private const string InvalidConfigurationErrorTitle = "arcore_error_message_popup_title_invalid_configuration";
	    private const string InvalidConfigurationErrorMessage = "arcore_error_message_popup_description_invalid_configuration";
	    private const string LostTrackingErrorTitle = "arcore_error_message_popup_title_tracking_lost";
	    private const string LostTrackingErrorMessage = "arcore_error_message_popup_description_tracking_lost";
	    private const string VrCanvasButtonText = "mind_map_popup_vr_canvas";
	    private const string DownloadArCoreButtonText = "download_arcore";

        /// <summary>
        /// Real time when the current error was first seen. The value 0 means no error is pending.
        /// </summary>
        private float _errorTime;
	    /// <summary>
	    /// Tracks whether Show was the last trigger fired, so the Show and Hide triggers are each
	    /// sent once per change instead of every frame.
	    /// </summary>
	    private bool _isShown;

        private MindMapCamera _mindMapCamera;
	    private ARCoreManager _arCoreManager;

        private LocalizationManager _localizationManager;

        protected void Awake()
	    {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
            _vrCanvasButton.onClick.AddListener(OnVRCanvasClicked);
            _downloadARCoreButton.onClick.AddListener(OnDownloadARCoreClicked);
            _arCoreManager = ServiceLocator.Resolve<ARCoreManager>();
        }

        protected void OnDestroy()
        {
            if (_vrCanvasButton != null)
            {
                // The null check covers a button that Unity has already destroyed when this
                // component is torn down.
                _vrCanvasButton.onClick.RemoveAllListeners();
            }

            if (_downloadARCoreButton != null)
            {
                _downloadARCoreButton.onClick.RemoveAllListeners();
            }
        }

        private void OnDownloadARCoreClicked()
        {
            _arCoreManager.RequestServiceInstallation();
        }

        private void OnVRCanvasClicked()
        {
            // Switches the camera to VR and turns motion tracking off. Together these two flags
            // make Update suppress every error, so the popup hides on a later frame.
            _mindMapCamera.IsVR = true;
            _arCoreManager.IsMotionTrackingEnabled = false;
        }

        protected void OnEnable()
	    {
	        // Rebind returns the animator to its default state, so a popup left showing when it
	        // was disabled starts hidden again, matching _isShown = false.
	        CachedAnimator.Rebind();
            _isShown = false;
	        _errorTime = 0;
	    }

		protected void Update()
	    {
	        // While the status counts as not initialized, both action panels are forced off and
	        // nothing else changes. The popup and _errorTime keep whatever state they had.
	        if (Session.Status.IsNotInitialized())
	        {
	            _vrCanvasPanel.SetActive(false);
                _getInOnGooglePlayPanel.SetActive(false);
                return;
	        }

            var showError = false;
            var showVrCanvasButton = false;
            var canShowButtonsAndMessage = false;

	        // Lost tracking is ignored while the ARCore manager reports a restart in progress.
	        // This status never offers buttons.
	        if (Session.Status == SessionStatus.LostTracking && !_arCoreManager.IsRestartingArCore)
	        {
	            _errorMessageTitle.text = _localizationManager[LostTrackingErrorTitle];
                _errorMessageText.text = _localizationManager[LostTrackingErrorMessage];
                showError = true;
	        }

            // Lost tracking is not a case here, so at most one of the two blocks sets the text in
            // a frame. FatalError and ErrorApkNotAvailable offer the VR canvas button, and only
            // ErrorApkNotAvailable also offers the ARCore download panel.
            switch (Session.Status)
            {
                case SessionStatus.FatalError:
                    _errorMessageTitle.text = _localizationManager[FailedToConnectErrorTitle];
                    _errorMessageText.text = _localizationManager[FailedToConnectErrorMessage];
                    showError = true;
                    showVrCanvasButton = true;
                    break;
                case SessionStatus.ErrorApkNotAvailable:
                    _errorMessageTitle.text = _localizationManager[DeviceNotSupportedErrorTitle];
                    _errorMessageText.text = _localizationManager[DeviceNotSupportedErrorMessage];
                    showError = true;
                    showVrCanvasButton = true;
                    canShowButtonsAndMessage = true;
                    break;
                case SessionStatus.ErrorSessionConfigurationNotSupported:
                    _errorMessageTitle.text = _localizationManager[InvalidConfigurationErrorTitle];
                    _errorMessageText.text = _localizationManager[InvalidConfigurationErrorMessage];
                    showError = true;
                    break;
            }

            // In VR with tracking disabled, every error is suppressed. This is the state the VR
            // canvas button puts the app into.
            if (_mindMapCamera.IsVR && !_arCoreManager.IsMotionTrackingEnabled)
            {
                showError = false;
            }

            // Example with _delayBeforeShow 1: the first error frame at 5.2 s stores 5.2 and
            // leaves showError false. At 6.3 s, 5.2 + 1 < 6.3, so showError becomes true. Any
            // frame without an error resets the timer to 0 and restarts the delay.
            if (showError)
            {
                if (_errorTime <= 0)
                {
                    _errorTime = Time.realtimeSinceStartup;
                }
                showError = _errorTime + _delayBeforeShow < Time.realtimeSinceStartup;
            }
            else
            {
                _errorTime = 0;
            }
            
            // Triggers fire only when the wanted state differs from _isShown.
            if (showError && !_isShown)
            {
                Show();
            }

            if (!showError && _isShown)
            {
                Hide();
            }

	        // The panels follow the delayed showError, so the buttons appear together with the
	        // popup rather than as soon as the status changes.
	        canShowButtonsAndMessage &= showError;
	        showVrCanvasButton &= showError;
	        // Text is refreshed and the panel toggled only when its active state must change,
	        // which avoids a localization lookup every frame.
	        if (_vrCanvasPanel.activeSelf != showVrCanvasButton)
	        {
                _vrCanvasButtonText.text = _localizationManager[VrCanvasButtonText];
	            _vrCanvasPanel.SetActive(showVrCanvasButton);
	        }
            if (_getInOnGooglePlayPanel.activeSelf != canShowButtonsAndMessage)
            {
                _downloadArCoreButtonText.text = _localizationManager[DownloadArCoreButtonText];
                _getInOnGooglePlayPanel.SetActive(canShowButtonsAndMessage);
            }
        }

        /// <summary>
        /// Show is public. Once the session is initialized, a later Update compares _isShown with
        /// the status and may reverse it.
        /// </summary>
        public void Show()
	    {
	        _isShown = true;
	        CachedAnimator.SetTrigger("Show");
	    }

	    public void Hide()
        {
            _isShown = false;
	        CachedAnimator.SetTrigger("Hide");
	    }

	    #region IService implementation

        /// <summary>
        /// Reports the concrete runtime type as the service type.
        /// </summary>
        public System.Type ServiceType => GetType();

	    #endregion
	}
}
