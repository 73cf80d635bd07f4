/*
 * Turns a drag over the _topTransform hierarchy into at most one swipe event per drag id. While
 * enabled it is subscribed to InputManager. Each drag update checks the UI object under the
 * pointer, converts the total drag to a direction and fires OnSwipeAction if that direction is
 * listed in _triggerSwipeDirections. The hierarchy test is repeated on every update and not
 * remembered, so a drag that starts elsewhere and moves onto the element can still fire.
 */
using System;
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class SwipeTrigger : CachedBehaviour, ISwipeTrigger, IDragInputHandler
    {
        [SerializeField]
        [Tooltip("Swipe treshold described in inches.")]
        private float _swipeTreshold = 0.5f;

        [SerializeField]
        private SwipeDirection[] _triggerSwipeDirections;
        [SerializeField]
        private Transform _topTransform;

        private InputManager _inputManager;
        /// <summary>
        /// Id of the last drag that fired; its later updates are ignored.
        /// </summary>
        private int _lastDargId = -1;
        public event Action<SwipeDirection> OnSwipeAction;

        /// <summary>
        /// 300 is used when Unity reports a DPI of 0.
        /// </summary>
        private float ScreenDPI => Screen.dpi > 0 ? Screen.dpi : 300;
        
        #region Unity messages
        protected void Awake()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();
        }
        private void OnEnable()
        {
            if (MonoBehaviourUtils.NotNull(_inputManager))
            {
                _inputManager.SubscribeToDrag(this);
            }
        }
        private void OnDisable()
        {
            if (MonoBehaviourUtils.NotNull(_inputManager))
            {
                _inputManager.UnsubscribeFromDrag(this);
            }
        }
        /// <summary>
        /// Clears all subscribers and unsubscribes, even if OnDisable already did.
        /// </summary>
        protected void OnDestroy()
        {
            OnSwipeAction = null;
            if (_inputManager != null)
            {
                _inputManager.UnsubscribeFromDrag(this);
            }
        }
        #endregion
        
        /// <summary>
        /// The threshold is in inches: with DPI 300 and threshold 0.5 an axis needs more than 150
        /// units. Delta (100, 200) passes vertically at 0.67, and since |y| &gt; |x| the result is
        /// Up.
        /// </summary>
        private SwipeDirection GetSwipeDirection(Vector2 drag)
        {
            var isHorizontalDrag = _swipeTreshold < Mathf.Abs(drag.x) / ScreenDPI;
            var isVerticalDrag = _swipeTreshold < Mathf.Abs(drag.y) / ScreenDPI;

            if (isHorizontalDrag && Mathf.Abs(drag.x) > Mathf.Abs(drag.y))
                return drag.x > 0f ? SwipeDirection.Right : SwipeDirection.Left;

            if (isVerticalDrag && Mathf.Abs(drag.x) < Mathf.Abs(drag.y))
                return drag.y > 0f ? SwipeDirection.Up : SwipeDirection.Down;

            return SwipeDirection.Invalid;
        }

        private bool IsSwipeDirectionSupported(SwipeDirection direction)
        {
            for (int i = 0; i < _triggerSwipeDirections.Length; i++)
            {
                if (direction == _triggerSwipeDirections[i])
                    return true;
            }
            return false;
        }

        #region IDragInputHandler

        public int DragHandlingPriority => 2;

        /// <summary>
        /// Returns true only on the update that fires; a short or unlisted direction leaves the id
        /// unmarked, so the same drag may fire later.
        /// </summary>
        public bool HandleDrag(DragEventData eventData)
        {
            var topDraggedObject = _inputManager.GetTopDraggedOnUIGameObject(eventData);
            
            if (eventData.Id == _lastDargId ||
                MonoBehaviourUtils.IsNull(topDraggedObject) ||
                !TransformUtils.IsInsideTransformHierarchy(topDraggedObject.transform, _topTransform))
            {
                return false;
            }

            var swipeDirection = GetSwipeDirection(eventData.TotalDelta);
            if (!IsSwipeDirectionSupported(swipeDirection))
            {
                return false;
            }
            
            if(OnSwipeAction != null)
                OnSwipeAction.Invoke(swipeDirection);
            _lastDargId = eventData.Id;
            return true;
        }

        public bool HandleDragEnded(DragEventData eventData)
        {
            return false;
        }

        public void HandleInputCanceled()
        {
        }
        #endregion
    }
    
    
}
