/*
 * Extends Button so a finger dragging across it shows the pressed state, and ending the drag over
 * it invokes onClick. It registers with InputManager as a drag handler in Start and unregisters in
 * OnDestroy, both only in play mode. Each drag callback checks interactability and skips the
 * object EventSystem already has selected. It also requires the drag to be over this object before
 * claiming the event by returning true.
 */
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    /// <summary>
    /// Represent button, setting down state while finger is on it.
    /// </summary>
	public class HowerButton : Button, IDragInputHandler
    {
        private InputManager _inputManager;

        public override bool IsInteractable()
        {
            // The button also counts as interactable only while active in the hierarchy, so a
            // hidden button claims no drags.
            return base.IsInteractable() && gameObject.activeInHierarchy;
        }

        protected override void Start()
        {
            base.Start();
            // Components like this one can also run outside play mode, so input subscription is
            // skipped there.
            if (!Application.isPlaying)
            {
                return;
            }
            _inputManager = ServiceLocator.Resolve<InputManager>();
            _inputManager.SubscribeToDrag(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (!Application.isPlaying)
            {
                return;
            }
            if (_inputManager != null)
            {
                _inputManager.UnsubscribeFromDrag(this);
            }
        }

        #region IDragInputHandler implementation
        
        /// <summary>
        /// Priority reported to InputManager for ordering drag handlers.
        /// </summary>
        public int DragHandlingPriority => 3;

        public bool HandleDrag(DragEventData eventData)
        {
            if (!IsInteractable())
            {
                return false;
            }
            var currentSelectedGameObject = EventSystem.current;
            // When this object is already the EventSystem's selected object, the drag is not
            // claimed here.
            if (currentSelectedGameObject.currentSelectedGameObject == gameObject)
            {
                return false;
            }
            if (!_inputManager.IsDraggedOnUIGameObject(eventData, gameObject))
            {
                return false;
            }
            // Pressed is applied once. A disabled button keeps its disabled look, and false means
            // the transition is not instant.
            if (currentSelectionState != SelectionState.Pressed && currentSelectionState != SelectionState.Disabled)
            {
                DoStateTransition(SelectionState.Pressed, false);
            }
            return true;
        }

        public bool HandleDragEnded(DragEventData eventData)
        {
            if (!IsInteractable())
            {
                return false;
            }
            var currentSelectedGameObject = EventSystem.current;
            if (currentSelectedGameObject.currentSelectedGameObject == gameObject)
            {
                return false;
            }
            if (!_inputManager.IsDraggedOnUIGameObject(eventData, gameObject))
            {
                return false;
            }
            // Ending a drag over the button counts as a click, even if the drag began elsewhere.
            onClick.Invoke();
            return true;
        }

        public void HandleInputCanceled() { }

        #endregion

    }
}
