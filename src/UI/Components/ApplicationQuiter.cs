/*
 * Quits the application when a back-button press reaches this handler while its object is active
 * in the hierarchy. It dispatches the user-closing-app event first. The handler subscribes to the
 * input manager's back-button handling in Awake and unsubscribes in OnDestroy.
 */
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    /// <summary>
    /// Handles closing application.
    /// </summary>
    public class ApplicationQuiter : MonoBehaviour, IBackButtonInputHandler
    {
        #region Private members

        private InputManager _inputManager;
        private EventDispatcher _eventDispatcher;

        #endregion

        #region MonoBehaviour implementation

        protected void Awake()
        {
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _inputManager = ServiceLocator.Resolve<InputManager>();
            _inputManager.SubscribeToBackButton(this);
        }

        protected void OnDestroy()
        {
            // Covers the case where Awake never stored the input manager, so there is no
            // subscription to remove.
            if (_inputManager == null)
            {
                return;
            }

            _inputManager.UnsubscribeFromBackButton(this);
        }

        #endregion

        #region IBackButtonInputHandler implementation

        /// <summary>
        /// Priority reported to InputManager for ordering back-button handlers. The ordering rule
        /// itself lives there.
        /// </summary>
        public int BackButtonHandlingPriority => 3;

        public bool HandleBackButtonClicked()
        {
            // Returns false when the object is inactive, so an inactive quitter does not claim the
            // press.
            if (gameObject.activeInHierarchy)
            {
                // The event is dispatched before Application.Quit so listeners run while the app
                // is still alive.
                _eventDispatcher.DispatchOnUserClosingApp();
                Application.Quit();
                return true;
            }
            return false;
        }

        #endregion
    }
}
