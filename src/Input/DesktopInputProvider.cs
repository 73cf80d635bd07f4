/*
 * Turns desktop mouse and keyboard input into the events of InputProviderBase: Escape becomes
 * back, the wheel becomes scroll, and the left button becomes press, drag and release. Each frame
 * handles at most one of button down, up or held, and then stores the mouse position so drag
 * deltas are frame to frame. While the button is held with the cursor still on the press point,
 * OnPress is sent again every frame. Once the cursor leaves that point, a DragEventData with the
 * press id is created and OnDrag fires every frame. Releasing then ends with OnDragEnded instead
 * of OnUnpress.
 */
using System;
using UnityEngine;

namespace Scripts.Input
{
    public class DesktopInputProvider : InputProviderBase
    {
        private const int RightMouseButton  = 1;
        private const int LeftMouseButton   = 0;
        private const int MiddleMouseButton = 2;

        private DragEventData dragEventData;
        private PressEventData pressEventData;

        /// <summary>
        /// Links a drag to its press. It is the millisecond part of the current UTC time, so it
        /// lies between 0 and 999.
        /// </summary>
        private int pressId;
        private Vector2 lastMousePosition;

        public override void Update()
        {
            ProcessScroll();

            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape) == true)
            {
                OnBackButton();
            }

            if (UnityEngine.Input.GetMouseButtonDown(LeftMouseButton))
            {
                ProcessLeftMouseButtonPressed();
            }
            else if(UnityEngine.Input.GetMouseButtonUp(LeftMouseButton))
            {
                ProcessLeftMouseButtonUp();
            }
            else if(UnityEngine.Input.GetMouseButton(LeftMouseButton))
            {
                ProcessLeftMouseButtonHeld();
            }

            lastMousePosition = UnityEngine.Input.mousePosition;
        }

        private bool IsDragInProgress()
        {
            // A drag counts as in progress only if its id matches the current press.
            return dragEventData != null && pressId == dragEventData.Id;
        }

        private void ProcessLeftMouseButtonPressed()
        {
            pressId = DateTime.UtcNow.Millisecond;

            pressEventData = new PressEventData();
            pressEventData.Id = pressId;
            pressEventData.Position = UnityEngine.Input.mousePosition;
            pressEventData.realStartTime = UnityEngine.Time.realtimeSinceStartup;

            OnPress(pressEventData);
        }

        private void ProcessLeftMouseButtonHeld()
        {
            // Once a drag has started, it stays a drag, even if the cursor returns exactly to the
            // press position.
            if(!IsDragInProgress() && pressEventData.Position == (Vector2)UnityEngine.Input.mousePosition)
            {
                OnPress(pressEventData);
            }
            else
            {
                if(dragEventData == null)
                {
                    dragEventData = new DragEventData();
                    dragEventData.Id = pressId;
                    // The drag starts from the press position when there is one, so TotalDelta is
                    // measured from the original click.
                    dragEventData.Position = pressEventData != null ? pressEventData.Position : (Vector2)UnityEngine.Input.mousePosition;
                    dragEventData.realStartTime = UnityEngine.Time.realtimeSinceStartup;
                }

                // The delta is taken from last frame's position. Moving from (100,50) to (104,50)
                // gives (4,0).
                dragEventData.delta = (Vector2)UnityEngine.Input.mousePosition - lastMousePosition;
                dragEventData.currentPosition = UnityEngine.Input.mousePosition;
                OnDrag(dragEventData);
            }
        }

        private void ProcessLeftMouseButtonUp()
        {
            if (IsDragInProgress())
            {
                dragEventData.delta = (Vector2)UnityEngine.Input.mousePosition - lastMousePosition;
                OnDragEnded(dragEventData);
            }
            else
            {
                // Released without dragging, so this is a plain unpress.
                OnUnpress(pressEventData);
            }

            // Both are reset so the next press starts with no leftover drag.
            dragEventData = null;
            pressEventData = null;
        }

        private void ProcessScroll()
        {
            Vector2 scroll = UnityEngine.Input.mouseScrollDelta;

            // Any wheel movement on either axis fires a scroll.
            if(scroll.sqrMagnitude > 0)
            {
                var scrollEvent = new ScrollEventData();
                scrollEvent.scrollDelta = scroll;
                OnScroll(scrollEvent);
            }
        }
    }
}
