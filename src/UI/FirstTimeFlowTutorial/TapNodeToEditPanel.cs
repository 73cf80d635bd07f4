/*
 * Runs a tutorial step that points at one mind map node, lets the user open that node's radial
 * popup, and then waits for a tap on the popup's help button before offering a continue button.
 * Show() resets every element to the "tap the node" state and asks the circle focus to pick a
 * node. If no node can be picked, the step completes at once. Otherwise ARCore motion tracking is
 * paused until Hide(). A node tap swaps the circle focus for the horizontal focus and the second
 * hint. The help callback reveals the continue button, which completes the tutorial.
 */
using Scripts.UI.Components;
using Scripts.UI.Popups;
using Scripts.Utils;
using Scripts.Utils.ARCore;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class TapNodeToEditPanel : FirstTimeFlowPanel
    {
        [Header("Localization keys")]
        [SerializeField]
        private string _tutorialTapOnNodeLocalizationKey = "tutorial_tap_on_node";
        [SerializeField]
        private string _tapToExploreFeaturesLocalizationKey = "tap_to_explore_features";
        [SerializeField]
        private string _continueButtonLocalizationKey = "continue";

        [SerializeField]
        private FocusOnNodeBase _circleFocus;
        [SerializeField]
        private GameObject _horizontalFocus;
        [SerializeField]
        private Button _clickOnNodeButton;
        [SerializeField]
        private Button _continueButton;

        [SerializeField]
        private TMPro.TextMeshProUGUI _continueButtonText;
        [SerializeField]
        private TMPro.TextMeshProUGUI _hint;
        [SerializeField]
        private TMPro.TextMeshProUGUI _tapOnNodeHint;

        private PopupsManager _popupsManager;
        private IPopupController _popup;
        private string _hintLocalizationKey;

        private ARCoreManager _arCoreManager;

        protected void Awake()
        {
            _arCoreManager = ServiceLocator.Resolve<ARCoreManager>();

            // Listeners are added once in Awake, so repeated Show/Hide cycles reuse them and never
            // stack duplicate handlers.
            _clickOnNodeButton.onClick.AddListener(OnNodeClicked);
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();

            _continueButton.onClick.AddListener(CompleteTutorial);
        }

        private void OnNodeClicked()
        {
            _clickOnNodeButton.gameObject.SetActive(false);
            // At most one tutorial popup stays open. A popup whose view is still present is closed
            // before a new one is requested, and a popup without a view is simply replaced.
            if (_popup != null && _popup.View != null)
            {
                _popup.View.Close();
            }

            // The popup targets whatever node the circle focus picked in Show(). Its help callback
            // is the only path that leads on to the continue button.
            _popup = new TutorialNodeRadialPopup(_circleFocus.Node, OnHelpButtonClicked);
            _popupsManager.RequestShowPopup(_popup);

            _circleFocus.gameObject.SetActive(false);
            _horizontalFocus.gameObject.SetActive(true);
            _hintLocalizationKey = _tapToExploreFeaturesLocalizationKey;

            _hint.gameObject.SetActive(true);
            _tapOnNodeHint.gameObject.SetActive(false);
        }

        private void OnHelpButtonClicked()
        {
            _hint.gameObject.SetActive(false);
            _continueButton.gameObject.SetActive(true);
        }


        public override void UpdateLanguage()
        {
            base.UpdateLanguage();

            // Both hint texts are filled on every language update, whichever is currently visible.
            // Switching between them with SetActive therefore never needs a new localization pass.
            _hint.text = LocalizationManager[_tapToExploreFeaturesLocalizationKey];
            _tapOnNodeHint.text = LocalizationManager[_tutorialTapOnNodeLocalizationKey];
            _continueButtonText.text = LocalizationManager[_continueButtonLocalizationKey];
        }

        public override void Show()
        {
            base.Show();
            _hintLocalizationKey = _tutorialTapOnNodeLocalizationKey;

            _circleFocus.gameObject.SetActive(true);
            _horizontalFocus.gameObject.SetActive(false);
            _hint.gameObject.SetActive(false);
            _tapOnNodeHint.gameObject.SetActive(true);
            _clickOnNodeButton.gameObject.SetActive(true);
            _continueButton.gameObject.SetActive(false);
            _clickOnNodeButton.interactable = true;
            // When no node is found, the tutorial is completed first and the tap button is then
            // made non-interactable. A tap left over on the invisible focus area therefore cannot
            // open a popup for a missing node.
            if (!_circleFocus.FocusOnNode())
            {
                // no suitable node found. Complete the tutorial
                CompleteTutorial();
                _clickOnNodeButton.interactable = false;
            }
            else
            {
                // disabling motion tracking is necessary to prevent infinite double-click node detection 
                // on Samsung devices where click event happens twice after a delay if device's screen is tapped.
                _arCoreManager.IsMotionTrackingTemporaryDisabled = true;
            }
        }

        public override void Hide()
        {
            base.Hide();
            if (_popup != null && _popup.View != null)
            {
                _popup.View.Close();
            }

            _popup = null;
            // This clears the pause set in Show(). It runs even when Show() completed early and
            // never set the flag, which leaves the flag false either way.
            _arCoreManager.IsMotionTrackingTemporaryDisabled = false;
        }
    }
}
