/*
 * Blocks press input at an inspector-set priority while enabled, by subscribing to the input
 * manager and reporting presses as handled. Awake resolves the manager before OnEnable subscribes.
 */
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class PressInputBlocker : MonoBehaviour, IPressInputHandler
    {
        [SerializeField]
        private PressHandlingPriorities _priority;


        private InputManager _inputManager;


        private void Awake()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();
        }

        private void OnEnable()
        {
            _inputManager.SubscribeToPress(this);
        }

        private void OnDisable()
        {
            _inputManager.UnsubscribeFromPress(this);
        }


        public int PressHandlingPriority => (int)_priority;

        public bool HandlePress(PressEventData eventData)
        {
            return true;
        }

        /// <summary>
        /// Unpress is reported as not handled, unlike the press itself.
        /// </summary>
        public bool HandleUnpress(PressEventData eventData)
        {
            return false;
        }
    }
}
