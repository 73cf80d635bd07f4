/*
 * Closes the assigned PopupView when the ISwipeTrigger on the same object reports a swipe, or logs
 * an error if no popup is set. It subscribes to the trigger's event in Awake and unsubscribes in
 * OnDestroy.
 */
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(ISwipeTrigger))]
    public class ClosePopupWithSwipe : MonoBehaviour
    {
        public PopupView PopupView;

        private ISwipeTrigger _swipeTrigger;

        protected void Awake()
        {
            _swipeTrigger = GetComponent<ISwipeTrigger>();
            _swipeTrigger.OnSwipeAction += OnSwipe;
        }

        protected void OnDestroy()
        {
            if (_swipeTrigger != null)
            {
                _swipeTrigger.OnSwipeAction -= OnSwipe;
            }
        }

        /// <summary>
        /// The direction is ignored, so a swipe in any direction closes the popup.
        /// </summary>
        private void OnSwipe(SwipeDirection direction)
        {
            if (PopupView != null)
            {
                PopupView.Close();
            }
            else
            {
                Log.Error("Trying to close popup, while popup is a null reference.");
            }

        }
    }
}
