/*
 * Swallows back-button presses at an inspector-set priority for as long as the component is
 * enabled, by subscribing to the input manager and reporting each press as handled.
 */
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;


namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class BackButtonInputBlocker : MonoBehaviour, IBackButtonInputHandler
    {
        [SerializeField]
        private BackButtonHandlingPriorities _priority;


        private InputManager _inputManager;


        private void Awake()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();
        }

        private void OnEnable()
        {
            _inputManager.SubscribeToBackButton(this);
        }

        private void OnDisable()
        {
            _inputManager.UnsubscribeFromBackButton(this);
        }


        public int BackButtonHandlingPriority => (int)_priority;

        /// <summary>
        /// Does nothing with the press; returning true is what blocks it.
        /// </summary>
        public bool HandleBackButtonClicked()
        {
            return true;
        }
    }
}
