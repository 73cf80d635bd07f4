/*
 * Scrolls a custom-keyboard input field's text while a pointer event lies outside its text
 * viewport. For multi-line fields the scrolling is vertical, and for single-line fields it is
 * horizontal. Each call moves the text by a step that grows with how far outside the viewport the
 * pointer is, up to scrollSpeed.
 */
using System; // Action

using UnityEngine; // Application, GUIUtility, MonoBehaviour, Event, RangeInt, Time, Vector2, Input
using UnityEngine.UI;
using Scripts.Utils; // UIExtensions
using UnityEngine.EventSystems; // EventSystem, ExecuteEvents, EventTrigger, PointerEventData
using System.Collections; // IEnumerator
using System.Collections.Generic; // List
using System.Text; // StringBuilder
using TMPro;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    public static class InputFieldExtensions
    {
        public static void TryScrollInputField(this InputFieldWithCustomKeyboard inputField, PointerEventData eventData, float scrollSpeed, float maxDistance)
        {
            // A pointer inside the viewport needs no scrolling.
            var isCaretVisible = RectTransformUtility.RectangleContainsScreenPoint(inputField.textViewport, eventData.position, eventData.pressEventCamera);
            if (isCaretVisible)
                return;

            Vector2 caretPositionInTextViewport;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(inputField.textViewport, eventData.position, eventData.pressEventCamera, out caretPositionInTextViewport);
            var textViewportRect = inputField.textViewport.rect;

            if (inputField.multiLine)
            {
                // Vertical scrolling for multi line input fields

                if (caretPositionInTextViewport.y > textViewportRect.yMax)
                {
                    // The distance past the edge is divided by maxDistance and capped at 1. For
                    // example, 30 units past with maxDistance 60 gives 0.5, so the step is half of
                    // scrollSpeed, and 90 units past gives the full scrollSpeed.
                    var distance = Mathf.Clamp01(Mathf.Abs(caretPositionInTextViewport.y - textViewportRect.yMax) / maxDistance);
                    inputField.AdjustTextPositionRelativeToViewport(Vector2.down * scrollSpeed * distance);
                }
                else if (caretPositionInTextViewport.y < textViewportRect.yMin)
                {
                    var distance = Mathf.Clamp01(Mathf.Abs(textViewportRect.yMin - caretPositionInTextViewport.y) / maxDistance);
                    inputField.AdjustTextPositionRelativeToViewport(Vector2.up * scrollSpeed * distance);
                }
            }
            else
            {
                // Horizontal scrolling for single line input fields

                if (caretPositionInTextViewport.x < textViewportRect.xMin)
                {
                    // A pointer left of the viewport passes a rightward offset, and one right of
                    // it passes a leftward offset, mirroring the vertical case.
                    var distance = Mathf.Clamp01(Mathf.Abs(textViewportRect.xMin - caretPositionInTextViewport.x) / maxDistance);
                    inputField.AdjustTextPositionRelativeToViewport(Vector2.right * scrollSpeed * distance);
                }
                else if (caretPositionInTextViewport.x > textViewportRect.xMax)
                {
                    var distance = Mathf.Clamp01(Mathf.Abs(caretPositionInTextViewport.x - textViewportRect.xMax) / maxDistance);
                    inputField.AdjustTextPositionRelativeToViewport(Vector2.left * scrollSpeed * distance);
                }
            }
        }
    }
}
