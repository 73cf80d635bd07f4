/*
 * Tutorial step showing a localized hint and a localized button label; pressing the button
 * completes the step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;



namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class SimpleHintPanel : FirstTimeFlowPanel
    {
        [SerializeField]
        private TextMeshProUGUI _hint = default;

        [SerializeField]
        private string _hintTextKey = default;

        [SerializeField]
        private Button _continueButton = default;

        [SerializeField]
        private TextMeshProUGUI _buttonText = default;

        [SerializeField]
        private string _buttonTextKey = default;


        public override void UpdateLanguage()
        {
            base.UpdateLanguage();

            // Both keys come from the inspector and are looked up again on every refresh.
            _hint.text = LocalizationManager[_hintTextKey];
            _buttonText.text = LocalizationManager[_buttonTextKey];
        }


        protected void Awake()
        {
            // Registered once in Awake, so repeated Show calls do not add listeners.
            _continueButton.onClick.AddListener(CompleteTutorial);
        }
    }
}
