/*
 * Blocks scroll input at an inspector-set priority while enabled, by subscribing to the input
 * manager and reporting every scroll as handled.
 */
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class ScrollInputBlocker : MonoBehaviour, IScrollInputHandler
    {
        [SerializeField]
        private ScrollHandlingPriorities _priority;


        private InputManager _inputManager;


        private void Awake()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();
        }

        private void OnEnable()
        {
            // Relies on Awake having resolved the manager; Unity calls Awake before OnEnable.
            _inputManager.SubscribeToScroll(this);
        }

        private void OnDisable()
        {
            _inputManager.UnsubscribeFromScroll(this);
        }


        public int ScrollHandlingPriority => (int)_priority;

        public bool HandleScroll(ScrollEventData eventData)
        {
            return true;
        }
    }
}
