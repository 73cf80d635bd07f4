/*
 * Keeps two drag handles on the ends of the selection in the field that Init gives it. Each
 * LateUpdate shows both handles only while that field is focused and has a selection, then moves
 * them to the caret points of the selection's two ends. Dragging either handle rewrites the
 * selection from the caret position nearest the pointer. Both handles share one drag handler,
 * which tells them apart by comparing the sender with _startSelector.
 */
using Scripts.UI.Components;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    /// <summary>
    /// The two handles at the ends of a focused input field's selection; dragging one moves that
    /// end, keeping at least one character selected.
    /// </summary>
    public class InputSelectorsManager : MonoBehaviour
    {
        [SerializeField]
        private DragableItem _startSelector;
        [SerializeField]
        private DragableItem _endSelector;

        private InputFieldWithCustomKeyboard _inputField;

        private void Awake()
        {
            _startSelector.OnDragEvent += OnSelectorDrag;
            _endSelector.OnDragEvent += OnSelectorDrag;
        }

        public void Init(InputFieldWithCustomKeyboard inputField)
        {
            _inputField = inputField;
        }

        private void LateUpdate()
        {
            bool isVisible = _inputField.NotNull() && _inputField.isFocused && _inputField.HasSelection;
            SetSelectorActive(_startSelector, isVisible);
            SetSelectorActive(_endSelector, isVisible);

            if (!isVisible)
                return;

            // The caret can be on either side of the anchor, depending on which way the selection
            // was made, so Min and Max order them: caret 2 and anchor 7 put the start handle at 2
            // and the end handle at 7.
            int selectionStart = Mathf.Min(_inputField.caretPosition, _inputField.selectionAnchorPosition);
            int selectionEnd = Mathf.Max(_inputField.caretPosition, _inputField.selectionAnchorPosition);
            PlaceSelector(_startSelector, selectionStart);
            PlaceSelector(_endSelector, selectionEnd);
        }

        private static void SetSelectorActive(DragableItem selector, bool isActive)
        {
            if (selector.gameObject.activeSelf != isActive)
                selector.gameObject.SetActive(isActive);
        }

        private void PlaceSelector(DragableItem selector, int caretPosition)
        {
            // The point is in the text component's local space, at the bottom of the caret's line;
            // TransformPoint turns it into a world position, so the handle follows the text when
            // it scrolls.
            Vector2 localPosition = _inputField.GetCaretLocalPosition(caretPosition);
            selector.transform.position = _inputField.textComponent.rectTransform.TransformPoint(localPosition);
        }

        private void OnSelectorDrag(DragableItem selector, PointerEventData eventData)
        {
            if (_inputField.IsNull() || !_inputField.HasSelection)
                return;

            int selectionStart = Mathf.Min(_inputField.caretPosition, _inputField.selectionAnchorPosition);
            int selectionEnd = Mathf.Max(_inputField.caretPosition, _inputField.selectionAnchorPosition);
            int draggedPosition = _inputField.GetCaretPositionFromPointer(eventData);

            // Each end stops one character short of the other end. With selection 3..8, dragging
            // the start handle to 10 gives start min(10, 7) = 7, and dragging the end handle to 1
            // gives end max(1, 4) = 4.
            if (selector == _startSelector)
                selectionStart = Mathf.Min(draggedPosition, selectionEnd - 1);
            else
                selectionEnd = Mathf.Max(draggedPosition, selectionStart + 1);

            // The anchor always gets the lower end and the focus the higher one, whichever handle
            // was dragged.
            _inputField.selectionAnchorPosition = selectionStart;
            _inputField.selectionFocusPosition = selectionEnd;
        }
    }
}
