/*
 * Registers itself as a drag handler only while its GameObject is enabled. It reports every drag
 * update and drag end as handled, so the input manager treats the gesture as consumed for as long
 * as the blocker is active.
 */
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.FirstTimeFlowTutorial
{
    /// <summary>
    /// Prevents user to interact with mind map by consuming drag input while the tutorial is shown
    /// </summary>
    public class TutorialDragInputBlocker : MonoBehaviour, IDragInputHandler
    {
        private InputManager _inputManager;

        private void Awake()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();
        }

        private void OnEnable()
        {
            // Subscribing in OnEnable and unsubscribing in OnDisable ties the blocking exactly to
            // the tutorial object's active state.
            _inputManager.SubscribeToDrag(this);
        }

        private void OnDisable()
        {
            _inputManager.UnsubscribeFromDrag(this);
        }

        public int DragHandlingPriority => 0;

        public bool HandleDrag(DragEventData eventData)
        {
            // Returning true marks the drag as handled. No other logic is needed, because
            // swallowing the input is the whole job.
            return true;
        }

        public bool HandleDragEnded(DragEventData eventData)
        {
            return true;
        }

        public void HandleInputCanceled() { }
    }
}
