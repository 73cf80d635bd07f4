/*
 * Turns Unity touch and Escape-key input into provider events every frame. A single finger is
 * first treated as a press, reported every frame while it stays within a small radius of where it
 * went down, and becomes a drag once it moves farther. Lifting that finger ends whichever of the
 * two is active. Two fingers are followed by finger id as one two-finger drag. The press and drag
 * objects are kept across frames and matched to the current touch by an id read from the clock at
 * touch-down.
 */
using System;
using UnityEngine;

namespace Scripts.Input
{
    public class MobileInputProvider : InputProviderBase
    {
        /// <summary>
        /// About a tenth of an inch in pixels or, when Screen.dpi reports 0 because it is unknown,
        /// 5% of the screen diagonal. Example: 320 dpi gives 32 px; a 1080x1920 screen without dpi
        /// gives about 110 px.
        /// </summary>
        readonly float _dragTreshold = Screen.dpi > 0
            ? Screen.dpi * 0.1f
            : (new Vector2(Screen.width, Screen.height) * 0.05f).magnitude;

        private DragEventData _dragEventData;
        private TwoFingerDragEventData _twoFingerDragEventData;
        private PressEventData _pressEventData;
        /// <summary>
        /// Id of the current one-finger gesture; press or drag data carrying a different id belongs
        /// to an earlier touch.
        /// </summary>
        private int _pressId;

        public override void Update()
        {
            // Unity reports the Android back button as an Escape key-up.
            if (UnityEngine.Input.GetKeyUp(KeyCode.Escape))
            {
                OnBackButton();
            }

            // Frames with zero touches, or with three or more, raise no touch events.
            if (UnityEngine.Input.touchCount == 1)
            {
                ProcessTouch();
            }
            else if (UnityEngine.Input.touchCount == 2)
            {
                ProcessTwoFingerTouch();
            }
        }

        private void ProcessTouch()
        {
            var touch = UnityEngine.Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                // A new clock-based id makes ProcessPress and ProcessDrag build new event objects
                // whenever it differs from the previous touch's id.
                _pressId = (int) DateTime.UtcNow.ToFileTime();
                ProcessPress();
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                // A release reports either a drag end or an unpress, never both, so press handlers
                // get no release once a drag has started.
                if (IsDragInProgress())
                {
                    OnDragEnded(_dragEventData);
                }
                else
                {
                    OnUnpress(_pressEventData);
                }

                // Clearing both objects makes the next touch start fresh.
                _pressEventData = null;
                _dragEventData = null;
            }
            else if (touch.phase == TouchPhase.Canceled)
            {
                OnInputCanceled();
                _pressEventData = null;
                _dragEventData = null;
            }
            else
            {
                // Moved and Stationary phases land here. Example with a 32 px threshold and a
                // press at (100,100): a finger at (120,120) is 28.3 px away and keeps pressing,
                // while at (125,125) it is 35.4 px away and the drag starts. Once a drag exists
                // for this id the press check stays false, so moving back does not return to
                // pressing.
                if (IsPressInProgress(touch))
                {
                    ProcessPress();
                }
                else
                {
                    ProcessDrag();
                }
            }
        }

        private bool IsPressInProgress(Touch touch)
        {
            return !IsDragInProgress() && (_pressEventData == null ||
                                           (_pressEventData.Position - touch.position).magnitude < _dragTreshold);
        }

        private bool IsDragInProgress()
        {
            return _dragEventData != null && _dragEventData.Id == _pressId;
        }

        protected void ProcessPress()
        {
            var touch = UnityEngine.Input.GetTouch(0);

            // Only a new touch id builds a new object, so Position and realStartTime stay at the
            // first touch point while the finger is held.
            if (_pressEventData == null || _pressEventData.Id != _pressId)
            {
                _pressEventData = new PressEventData();
                _pressEventData.Id = _pressId;
                _pressEventData.Position = touch.position;
                _pressEventData.realStartTime = Time.realtimeSinceStartup;
            }

            OnPress(_pressEventData);
        }

        protected void ProcessDrag()
        {
            var touch = UnityEngine.Input.GetTouch(0);

            if (_dragEventData == null || _dragEventData.Id != _pressId)
            {
                _dragEventData = new DragEventData();
                _dragEventData.Id = _pressId;
                // The drag starts from the press origin when that press belongs to this touch, so
                // the distance covered before crossing the threshold is not lost.
                _dragEventData.Position =
                    _pressEventData != null && _pressEventData.Id == _pressId
                        ? _pressEventData.Position
                        : touch.position;
                _dragEventData.realStartTime = Time.realtimeSinceStartup;
            }

            _dragEventData.delta = touch.deltaPosition;
            _dragEventData.currentPosition = touch.position;
            OnDrag(_dragEventData);
        }

        private void ProcessTwoFingerTouch()
        {
            // The first frame with two fingers records each finger's id and start position. Later
            // frames update them by matching fingerId, which follows each finger whatever its
            // index in the touch list.
            if (_twoFingerDragEventData == null)
            {
                _twoFingerDragEventData = new TwoFingerDragEventData();
                _twoFingerDragEventData.EventId = (int) DateTime.UtcNow.ToFileTime();

                var drag1 = new DragEventData();
                var touch1 = UnityEngine.Input.GetTouch(0);
                drag1.Id = touch1.fingerId;
                drag1.Position = touch1.position;
                drag1.currentPosition = touch1.position;
                drag1.delta = touch1.deltaPosition;
                drag1.realStartTime = Time.realtimeSinceStartup;

                var drag2 = new DragEventData();
                var touch2 = UnityEngine.Input.GetTouch(1);
                drag2.Id = touch2.fingerId;
                drag2.Position = touch2.position;
                drag2.currentPosition = touch2.position;
                drag2.delta = touch2.deltaPosition;
                drag2.realStartTime = Time.realtimeSinceStartup;

                _twoFingerDragEventData.Drag1 = drag1;
                _twoFingerDragEventData.Drag2 = drag2;
            }
            else
            {
                foreach (Touch touch in UnityEngine.Input.touches)
                {
                    if (touch.fingerId == _twoFingerDragEventData.Drag1.Id)
                    {
                        _twoFingerDragEventData.Drag1.delta = touch.deltaPosition;
                        _twoFingerDragEventData.Drag1.currentPosition = touch.position;
                    }
                    else if (touch.fingerId == _twoFingerDragEventData.Drag2.Id)
                    {
                        _twoFingerDragEventData.Drag2.delta = touch.deltaPosition;
                        _twoFingerDragEventData.Drag2.currentPosition = touch.position;
                    }
                }
            }

            // Began serves here as "no tracked finger moved yet". If both tracked fingers moved,
            // the second one raises the drag and sets Stationary, so the check after the loop does
            // not raise it again. If only one moved, the loop ends on Moved and that check raises
            // the drag once. Either way, at most one drag event goes out per frame.
            TouchPhase twoFingerTouchPhase = TouchPhase.Began;
            foreach (Touch touch in UnityEngine.Input.touches)
            {
                if (touch.fingerId != _twoFingerDragEventData.Drag1.Id &&
                    touch.fingerId != _twoFingerDragEventData.Drag2.Id)
                {
                    continue;
                }

                // A cancel or end on either tracked finger ends the whole gesture; the break is
                // needed because the event object was just set to null.
                if (touch.phase == TouchPhase.Canceled)
                {
                    OnInputCanceled();
                    _twoFingerDragEventData = null;
                    twoFingerTouchPhase = touch.phase;
                    break;
                }

                if (touch.phase == TouchPhase.Ended)
                {
                    OnTwoFingerDragEnded(_twoFingerDragEventData);
                    _twoFingerDragEventData = null;
                    twoFingerTouchPhase = touch.phase;
                    break;
                }

                if (touch.phase == TouchPhase.Moved)
                {
                    if (twoFingerTouchPhase == touch.phase)
                    {
                        OnTwoFingerDrag(_twoFingerDragEventData);
                        twoFingerTouchPhase = TouchPhase.Stationary;
                        break;
                    }

                    twoFingerTouchPhase = TouchPhase.Moved;
                }
            }

            if (twoFingerTouchPhase == TouchPhase.Moved)
            {
                OnTwoFingerDrag(_twoFingerDragEventData);
            }
        }
    }
}
