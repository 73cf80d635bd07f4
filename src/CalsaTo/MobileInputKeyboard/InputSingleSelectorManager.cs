/*
 * Keeps one drag handle under the caret of the field that Init gives it, shown only while that
 * field is focused and has no selection. Dragging the handle moves the caret to the position
 * nearest the pointer.
 */
using Scripts.UI.Components;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    /// <summary>
    /// The handle under the caret of a focused input field with no selection; dragging it moves
    /// the caret.
    /// </summary>
    public class InputSingleSelectorManager : MonoBehaviour
    {
        [SerializeField]
        private DragableItem _selector;

        private InputFieldWithCustomKeyboard _inputField;

        private void Awake()
        {
            _selector.OnDragEvent += OnSelectorDrag;
        }

        public void Init(InputFieldWithCustomKeyboard inputField)
        {
            _inputField = inputField;
        }

        private void LateUpdate()
        {
            // This is the opposite of InputSelectorsManager's condition on HasSelection, so when
            // both managers serve a focused field, only one kind of handle shows.
            bool isVisible = _inputField.NotNull() && _inputField.isFocused && !_inputField.HasSelection;
            if (_selector.gameObject.activeSelf != isVisible)
                _selector.gameObject.SetActive(isVisible);

            if (!isVisible)
                return;

            // Caret index to text-local point, then to a world position.
            Vector2 localPosition = _inputField.GetCaretLocalPosition(_inputField.caretPosition);
            _selector.transform.position = _inputField.textComponent.rectTransform.TransformPoint(localPosition);
        }

        private void OnSelectorDrag(DragableItem selector, PointerEventData eventData)
        {
            if (_inputField.IsNull())
                return;

            _inputField.caretPosition = _inputField.GetCaretPositionFromPointer(eventData);
        }
    }
}
