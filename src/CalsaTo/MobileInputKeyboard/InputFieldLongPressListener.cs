/*
 * Turns pointer events from one InputFieldWithCustomKeyboard into a long-press notification.
 * ListenTo subscribes to the field's pointer down, click and exit events. Pointer down starts a
 * timer coroutine, and click or exit cancels it. So OnInputLongPressEvent fires only when the
 * pointer stays pressed inside the field for the whole delay without completing a click. One field
 * is watched at a time, and at most one timer runs.
 */
using System;
using System.Collections;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Scripts.CalsaTo.MobileInputKeyboard
{
    public class InputFieldLongPressListener : MonoBehaviour
    {
        /// <summary>
        /// Seconds the pointer must stay down before the long-press event fires. The value is read
        /// when each timer starts, so a change does not affect a wait already in progress.
        /// </summary>
        [SerializeField]
        private float _longPressDelay = 1.0f;

        private InputFieldWithCustomKeyboard _inputField;

        /// <summary>
        /// Handle of the pending timer, or null when none is pending. It lets a new press or a
        /// cancel stop exactly that coroutine.
        /// </summary>
        private Coroutine _awaitCoroutine;

        public void ListenTo(InputFieldWithCustomKeyboard inputField)
        {
            // Unsubscribes from any previously watched field, so repeated calls never leave
            // duplicate or stale handlers.
            if (MonoBehaviourUtils.NotNull(_inputField))
            {
                StopListeningTo(_inputField);
            }

            _inputField = inputField;

            _inputField.OnPointerClickEvent += OnInputFieldPointerClick;
            _inputField.OnPointerDownEvent += OnInputFieldPointerDown;
            _inputField.OnPointerExitEvent += OnInputFieldPointerExit;
        }

        public void StopListeningTo(InputFieldWithCustomKeyboard inputField)
        {

            StopWaiting();

            _inputField.OnPointerClickEvent -= OnInputFieldPointerClick;
            _inputField.OnPointerDownEvent -= OnInputFieldPointerDown;
            _inputField.OnPointerExitEvent -= OnInputFieldPointerExit;

            _inputField = null;

        }

        public event Action OnInputLongPressEvent;

        /// <summary>
        /// Waits the delay, then raises the event. Stopping the coroutine before the wait ends
        /// cancels the long press.
        /// </summary>
        private IEnumerator AwatingCoroutine()
        {
            yield return new WaitForSeconds(_longPressDelay);

            OnInputLongPressEvent?.Invoke();
        }

        private void StopWaiting()
        {
            if (_awaitCoroutine != null)
            {
                StopCoroutine(_awaitCoroutine);
                _awaitCoroutine = null;
            }
        }

        private void OnInputFieldPointerExit(InputFieldWithCustomKeyboard inputFieldWithCustomKeyboard, PointerEventData pointerEventData)
        {
            StopWaiting();
        }

        private void OnInputFieldPointerDown(InputFieldWithCustomKeyboard inputFieldWithCustomKeyboard, PointerEventData pointerEventData)
        {
            // A repeated press restarts the timer, so the delay always counts from the latest
            // press.
            if (_awaitCoroutine != null)
            {
                StopCoroutine(_awaitCoroutine);
            }

            _awaitCoroutine = StartCoroutine(AwatingCoroutine());
        }

        private void OnInputFieldPointerClick(InputFieldWithCustomKeyboard inputFieldWithCustomKeyboard, PointerEventData pointerEventData)
        {
            StopWaiting();
        }
    }
}
