/*
 * Tutorial step whose button opens the mind map popup and completes the step; its hint uses a
 * fixed localization key.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Scripts.UI.Popups;
using Scripts.Utils;


namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class TapForMainMenuPanel : FirstTimeFlowPanel
    {
        [SerializeField]
        private Button _showMindMapPopupButton = default;

        [SerializeField]
        private TextMeshProUGUI _hint = default;


        private PopupsManager _popupsManager;
        private IPopupController _popup;


        protected void Awake()
        {
            _showMindMapPopupButton.onClick.AddListener(OnShowMindMapPopup);
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
        }

        private void OnShowMindMapPopup()
        {
            // A popup still open from an earlier press is closed before a new one is requested.
            if (_popup != null && _popup.View != null)
            {
                _popup.View.Close();
            }

            _popup = new MindMapPopup();
            _popupsManager.RequestShowPopup(_popup);

            // Completion follows the request in the same click, so the manager advances right
            // away.
            CompleteTutorial();
        }

        public override void UpdateLanguage()
        {
            base.UpdateLanguage();

            _hint.text = LocalizationManager["tutorial_tap_for_main_menu"];
        }
    }
}
