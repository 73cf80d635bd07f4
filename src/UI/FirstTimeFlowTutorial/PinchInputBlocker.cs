/*
 * Blocks two-finger drag input at an inspector-set priority while enabled, by subscribing to the
 * input manager and reporting every event as handled.
 */
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class PinchInputBlocker : MonoBehaviour, ITwoFingerDragInputHandler
    {
        [SerializeField]
        private PinchHandlingPriorities _priority;


        private InputManager _inputManager;


        private void Awake()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();
        }

        private void OnEnable()
        {
            _inputManager.SubscribeToTwoFingerDrag(this);
        }

        private void OnDisable()
        {
            _inputManager.UnsubscribeFromTwoFingerDrag(this);
        }

        public int TwoFingerDragHandlingPriority => (int)_priority;

        /// <summary>
        /// Both the drag and its end are reported as handled.
        /// </summary>
        public bool HandleTwoFingerDrag(TwoFingerDragEventData eventData)
        {
            return true;
        }

        public bool HandleTwoFingerDragEnd(TwoFingerDragEventData eventData)
        {
            return true;
        }

        /// <summary>
        /// No state is kept, so cancellation needs no cleanup.
        /// </summary>
        public void HandleInputCanceled()
        {
            
        }
    }
}
