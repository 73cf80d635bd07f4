using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    /// <summary>
    /// Input field with clipboard actions and the pointer events the long-press listener needs.
    /// While a SelectionManager listens to it, its select and deselect wait for the manager's
    /// confirmation, so tapping an action button does not take the focus from the field.
    /// Character and string positions are taken as equal: these fields hold plain text.
    /// </summary>
    public class InputFieldWithCustomKeyboard : TMP_InputField, IManagedSelectable
    {
        private bool _isSelectionConfirmed;

        public event Action<BaseEventData> OnManageDeselectEvent;
        public event Action<BaseEventData> OnManageSelectEvent;

        public event Action<InputFieldWithCustomKeyboard, PointerEventData> OnPointerClickEvent;
        public event Action<InputFieldWithCustomKeyboard, PointerEventData> OnPointerDownEvent;
        public event Action<InputFieldWithCustomKeyboard, PointerEventData> OnPointerExitEvent;

        public bool HasSelection
        {
            get { return caretPosition != selectionAnchorPosition; }
        }

        private int SelectionStart
        {
            get { return Mathf.Clamp(Mathf.Min(caretPosition, selectionAnchorPosition), 0, text.Length); }
        }

        private int SelectionEnd
        {
            get { return Mathf.Clamp(Mathf.Max(caretPosition, selectionAnchorPosition), 0, text.Length); }
        }

        public void CopySelectedTextToClipboard()
        {
            if (!HasSelection)
                return;

            GUIUtility.systemCopyBuffer = text.Substring(SelectionStart, SelectionEnd - SelectionStart);
        }

        public void CutSelectedTextIntoClipboard()
        {
            if (!HasSelection)
                return;

            CopySelectedTextToClipboard();
            PasteText(string.Empty);
        }

        public void PasteTextFromClipboard()
        {
            PasteText(GUIUtility.systemCopyBuffer);
        }

        /// <summary>
        /// Puts the text at the caret, in place of the selection if there is one, and moves the
        /// caret to the end of the pasted text.
        /// </summary>
        public void PasteText(string pastedText)
        {
            if (pastedText == null)
                pastedText = string.Empty;

            int selectionStart = SelectionStart;
            int selectionEnd = SelectionEnd;

            text = text.Substring(0, selectionStart) + pastedText + text.Substring(selectionEnd);
            caretPosition = Mathf.Min(selectionStart + pastedText.Length, text.Length);
        }

        /// <summary>
        /// Moves the text inside the viewport by offset, no further than the text's overflow beyond
        /// the viewport: from its resting place (top left) up or left only.
        /// </summary>
        public void AdjustTextPositionRelativeToViewport(Vector2 offset)
        {
            RectTransform textRectTransform = textComponent.rectTransform;
            Rect viewportRect = textViewport.rect;

            float overflowX = Mathf.Max(0f, textComponent.preferredWidth - viewportRect.width);
            float overflowY = Mathf.Max(0f, textComponent.preferredHeight - viewportRect.height);

            Vector2 position = textRectTransform.anchoredPosition + offset;
            position.x = Mathf.Clamp(position.x, -overflowX, 0f);
            position.y = Mathf.Clamp(position.y, 0f, overflowY);
            textRectTransform.anchoredPosition = position;
        }

        /// <summary>
        /// Local position, in the text component, of the caret standing before the character at
        /// characterIndex: at the character's origin on the bottom of its line.
        /// </summary>
        public Vector2 GetCaretLocalPosition(int characterIndex)
        {
            TMP_TextInfo textInfo = textComponent.textInfo;
            if (textInfo.characterCount == 0)
                return Vector2.zero;

            TMP_CharacterInfo characterInfo;
            float x;
            if (characterIndex < textInfo.characterCount)
            {
                characterInfo = textInfo.characterInfo[Mathf.Max(0, characterIndex)];
                x = characterInfo.origin;
            }
            else
            {
                characterInfo = textInfo.characterInfo[textInfo.characterCount - 1];
                x = characterInfo.xAdvance;
            }

            TMP_LineInfo lineInfo = textInfo.lineInfo[characterInfo.lineNumber];
            return new Vector2(x, lineInfo.ascender - lineInfo.lineHeight);
        }

        /// <summary>
        /// The caret position nearest to the pointer: on the line under the pointer (the first or
        /// last line when it is above or below the text), the nearest gap between characters.
        /// </summary>
        public int GetCaretPositionFromPointer(PointerEventData eventData)
        {
            TMP_TextInfo textInfo = textComponent.textInfo;
            if (textInfo.characterCount == 0)
                return 0;

            Vector2 localPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(textComponent.rectTransform, eventData.position,
                eventData.pressEventCamera, out localPosition);

            int line = textInfo.lineCount - 1;
            for (int i = 0; i < textInfo.lineCount; i++)
            {
                if (localPosition.y >= textInfo.lineInfo[i].ascender - textInfo.lineInfo[i].lineHeight)
                {
                    line = i;
                    break;
                }
            }

            int nearestCaretPosition = -1;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i <= textInfo.characterCount; i++)
            {
                int characterLine = textInfo.characterInfo[Mathf.Min(i, textInfo.characterCount - 1)].lineNumber;
                if (characterLine != line)
                    continue;

                float distance = Mathf.Abs(GetCaretLocalPosition(i).x - localPosition.x);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestCaretPosition = i;
                }
            }

            return nearestCaretPosition < 0 ? text.Length : Mathf.Min(nearestCaretPosition, text.Length);
        }

        #region Managed selection

        public override void OnSelect(BaseEventData eventData)
        {
            if (OnManageSelectEvent != null)
                OnManageSelectEvent(eventData);
            else
                OnSelectConfirmation(eventData);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (OnManageDeselectEvent != null)
                OnManageDeselectEvent(eventData);
            else
                OnDeselectConfirmation(eventData);
        }

        public void OnSelectConfirmation(BaseEventData eventData)
        {
            _isSelectionConfirmed = true;
            base.OnSelect(eventData);
        }

        /// <summary>
        /// A field that is not selected ignores it, so a deselect confirmed once is not applied
        /// again when the manager lets go of the field.
        /// </summary>
        public void OnDeselectConfirmation(BaseEventData eventData)
        {
            if (!_isSelectionConfirmed)
                return;

            _isSelectionConfirmed = false;
            base.OnDeselect(eventData);
        }

        #endregion

        #region Pointer events

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            if (OnPointerClickEvent != null)
                OnPointerClickEvent(this, eventData);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (OnPointerDownEvent != null)
                OnPointerDownEvent(this, eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);

            if (OnPointerExitEvent != null)
                OnPointerExitEvent(this, eventData);
        }

        #endregion
    }
}
