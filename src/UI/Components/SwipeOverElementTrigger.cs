/*
 * Turns a drag that stays over the _topTransform hierarchy into at most one swipe event per drag
 * id. While enabled it is subscribed to InputManager. For each drag update it checks the UI object
 * under the pointer, converts the total drag to a direction, and fires OnSwipeAction when that
 * direction is listed in _triggerSwipeDirections. A drag id is dropped for good once any update
 * finds the pointer outside the hierarchy.
 */
using System;
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class SwipeOverElementTrigger : CachedBehaviour, ISwipeTrigger, IDragInputHandler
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
        /// Ids of the last drag that fired and of the last drag found outside the hierarchy; later
        /// updates of either drag are ignored.
        /// </summary>
        private int _lastCompletedDragId = -1;
        private int _lastFailedDragId = -1;
        public event Action<SwipeDirection> OnSwipeAction;

        /// <summary>
        /// Falls back to 300 when Unity reports a DPI of 0.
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
        /// An axis passes when its delta divided by DPI exceeds the threshold, and the larger axis
        /// wins. Example: DPI 300, threshold 0.5, delta (200, 50): 200 / 300 = 0.67 &gt; 0.5 and
        /// 200 &gt; 50, so Right. Equal axes give Invalid.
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
        /// Returns true only on the update that fires the swipe. A short or unlisted direction does
        /// not mark the id, so later updates of the same drag can still fire once the total delta
        /// grows.
        /// </summary>
        public bool HandleDrag(DragEventData eventData)
        {
            var topDraggedObject = _inputManager.GetTopDraggedOnUIGameObject(eventData);

            
            if (eventData.Id == _lastCompletedDragId || eventData.Id == _lastFailedDragId)
            {
                return false;
            }

            if (MonoBehaviourUtils.IsNull(topDraggedObject) ||
                !TransformUtils.IsInsideTransformHierarchy(topDraggedObject.transform, _topTransform))
            {
                _lastFailedDragId = eventData.Id;
                return false;
            }

            var swipeDirection = GetSwipeDirection(eventData.TotalDelta);
            if (!IsSwipeDirectionSupported(swipeDirection))
            {
                return false;
            }
            
            
            OnSwipeAction?.Invoke(swipeDirection);
            _lastCompletedDragId = eventData.Id;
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
