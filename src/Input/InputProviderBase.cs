/*
 * Abstract source of input events. A subclass implements Update to poll the device and calls the
 * protected On methods. Each of those raises its matching event only when something is subscribed.
 * ClearCallbacks detaches every subscriber at once.
 */
using System;

namespace Scripts.Input
{
    public abstract class InputProviderBase
    {
        public event Action OnBackButtonAction;
        public event Action OnInputCanceledAction;

        public event Action<DragEventData> OnDragAction;
        public event Action<DragEventData> OnDragEndedAction;

        public event Action<TwoFingerDragEventData> OnTwoFingerDragAction;
        public event Action<TwoFingerDragEventData> OnTwoFingerDragEndedAction;

        public event Action<ScrollEventData> OnScrollAction;

        public event Action<PressEventData> OnPressAction;
        public event Action<PressEventData> OnUnpressAction;

        public abstract void Update();

        /// <summary>
        /// Assigning null to a field-like event from inside its declaring class removes all
        /// subscribers in one step; InputManager calls this when it is destroyed.
        /// </summary>
        public void ClearCallbacks()
        {
            OnBackButtonAction = null;

            OnDragAction = null;
            OnDragEndedAction = null;

            OnInputCanceledAction = null;

            OnTwoFingerDragAction = null;
            OnTwoFingerDragEndedAction = null;

            OnScrollAction = null;

            OnPressAction = null;
            OnUnpressAction = null;
        }

        protected void OnBackButton()
        {
            // Invoking an event with no subscribers would throw a NullReferenceException, so each
            // raiser below checks for null first.
            if (OnBackButtonAction != null)
            {
                OnBackButtonAction();
            }
        }

        protected void OnDrag(DragEventData eventData)
        {
            if (OnDragAction != null)
            {
                OnDragAction(eventData);
            }
        }

        protected void OnDragEnded(DragEventData eventData)
        {
            if (OnDragEndedAction != null)
            {
                OnDragEndedAction(eventData);
            }
        }

        protected void OnInputCanceled()
        {
            if (OnInputCanceledAction != null)
            {
                OnInputCanceledAction();
            }
        }

        protected void OnTwoFingerDrag(TwoFingerDragEventData eventData)
        {
            if (OnTwoFingerDragAction != null)
            {
                OnTwoFingerDragAction(eventData);
            }
        }

        protected void OnTwoFingerDragEnded(TwoFingerDragEventData eventData)
        {
            if (OnTwoFingerDragEndedAction != null)
            {
                OnTwoFingerDragEndedAction(eventData);
            }
        }

        protected void OnScroll(ScrollEventData eventData)
        {
            if (OnScrollAction != null)
            {
                OnScrollAction(eventData);
            }
        }

        protected void OnPress(PressEventData eventData)
        {
            if (OnPressAction != null)
            {
                OnPressAction(eventData);
            }
        }

        protected void OnUnpress(PressEventData eventData)
        {
            if (OnUnpressAction != null)
            {
                OnUnpressAction(eventData);
            }
        }
    }
}
