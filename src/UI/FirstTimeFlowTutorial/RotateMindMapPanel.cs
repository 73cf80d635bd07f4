/*
 * Tutorial step that completes when the user finishes a two-finger rotation of the mind map. The
 * rotation component on the same object is listened to only between Show and Hide, so rotations
 * made while the step is hidden do not complete it.
 */
using Scripts.MindMap.Input;
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.UI.FirstTimeFlowTutorial
{
    [RequireComponent(typeof(TutorialTwoFingerMindMapRotation))]
    public class RotateMindMapPanel : FirstTimeFlowPanel
    {
        [SerializeField]
        private TextMeshProUGUI _hint = default;

        [Header("Localization keys")]
        [SerializeField]
        private string _tutorialHintLocalizationKey;


        private TutorialTwoFingerMindMapRotation _tutorialTwoFingerMindMapRotation;


        protected void Awake()
        {
            _tutorialTwoFingerMindMapRotation = GetComponent<TutorialTwoFingerMindMapRotation>();
        }
        
        private void OnMindMapRotationStopped()
        {
            CompleteTutorial();
        }

        protected void OnDestroy()
        {
            // Unsubscribes in case the panel is destroyed while still shown.
            if (MonoBehaviourUtils.NotNull(_tutorialTwoFingerMindMapRotation))
            {
                _tutorialTwoFingerMindMapRotation.OnRotationEndedEvent -= OnMindMapRotationStopped;
            }
        }

        /// <summary>
        /// The base call resolves the localization manager used for the hint text.
        /// </summary>
        public override void UpdateLanguage()
        {
            base.UpdateLanguage();
            _hint.text = LocalizationManager[_tutorialHintLocalizationKey];
        }

        public override void Show()
        {
            base.Show();

            _tutorialTwoFingerMindMapRotation.OnRotationEndedEvent += OnMindMapRotationStopped;
        }

        public override void Hide()
        {
            base.Hide();

            if (MonoBehaviourUtils.NotNull(_tutorialTwoFingerMindMapRotation))
            {
                _tutorialTwoFingerMindMapRotation.OnRotationEndedEvent -= OnMindMapRotationStopped;
            }
        }
    }
}
