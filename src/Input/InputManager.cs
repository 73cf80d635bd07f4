/*
 * Takes touch and back-button events from a MobileInputProvider and passes each one to subscribed
 * handlers in priority order, stopping at the first handler that reports it took the event. Start
 * creates the provider and binds its events to the private Handle methods, Update polls it each
 * frame, and OnDestroy clears its callbacks. Handlers can also ask which UI element lies under a
 * press or drag. That query runs an EventSystem raycast once per press id, or once per drag
 * position, and caches the result so later queries in the same gesture reuse it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.Input
{
    public class InputManager : MonoBehaviour
    {
        #region top ui pressed raycast result caching

        /// <summary>
        /// The press whose raycast results are cached; a later query with the same Id reuses them
        /// instead of raycasting again.
        /// </summary>
        IPressEventData _cachedPressEventData;

        /// <summary>
        /// Topmost UI object under the cached press, or null when the raycast hit nothing.
        /// </summary>
        GameObject _cachedPressTopUIGameObject;
        /// <summary>
        /// Every UI hit under the cached press, which lets IsPressedOverUIGameObject find objects
        /// that are not on top.
        /// </summary>
        List<RaycastResult> _cachedPressRaycastResults;

        /// <summary>
        /// The drag cache is keyed by screen position rather than by id, so it refreshes whenever
        /// the finger moves.
        /// </summary>
        GameObject _cachedDragTopUIGameObject;
        Vector2 _cachedDragPosition;

        List<RaycastResult> _cachedDragRaycastResults;

        #endregion

        /// <summary>
        /// Created in Start; Unity runs Start before the first Update, so Update can poll it
        /// without a null check.
        /// </summary>
        InputProviderBase _inputProvider;

        #region Input Handler List

        /// <summary>
        /// Each list is re-sorted ascending by priority on every subscribe, so lower values get the
        /// first chance at an event.
        /// </summary>
        readonly List<IBackButtonInputHandler> _backButtonHandlers = new List<IBackButtonInputHandler>();
        readonly List<IDragInputHandler> _dragHandlers = new List<IDragInputHandler>();
        readonly List<ITwoFingerDragInputHandler> _twoFingerDragHandlers = new List<ITwoFingerDragInputHandler>();
        readonly List<IScrollInputHandler> _scrollHandlers = new List<IScrollInputHandler>();
        readonly List<IPressInputHandler> _pressHandlers = new List<IPressInputHandler>();

        #endregion

        protected void Start()
        {
            InitiateInputProvider();
        }

        protected void OnDestroy()
        {
            // Dropping the provider's callbacks releases its references to this manager's handler
            // methods once the component is destroyed.
            if (_inputProvider != null)
            {
                _inputProvider.ClearCallbacks();
            }
        }

        protected void Update()
        {
            _inputProvider.Update();
        }

        private void InitiateInputProvider()
        {
            // Touch input is the only provider created here; each provider event is bound to
            // exactly one Handle method below.
            _inputProvider = new MobileInputProvider();

            _inputProvider.OnBackButtonAction += HandleBackButtonEvent;
            _inputProvider.OnDragAction += HandleDragEvent;
            _inputProvider.OnDragEndedAction += HandleDragEndedEvent;
            _inputProvider.OnInputCanceledAction += HandleInputCancelledEvent;
            _inputProvider.OnTwoFingerDragEndedAction += HandleTwoFingerDragEnd;
            _inputProvider.OnTwoFingerDragAction += HandleTwoFingerDrag;
            _inputProvider.OnScrollAction += HandleScroll;
            _inputProvider.OnPressAction += HandlePress;
            _inputProvider.OnUnpressAction += HandleUnpress;
        }

        /// <summary>
        /// True only when the given object is the single topmost hit; an object lying beneath
        /// another UI element gives false even though the ray passes through it.
        /// </summary>
        public bool IsDraggedOnUIGameObject(DragEventData eventData, GameObject uiGameObject)
        {
            if (ShouldCacheDragRaycast(eventData))
            {
                CacheDragRaycast(eventData);
            }

            return _cachedDragTopUIGameObject == uiGameObject;
        }

        public GameObject GetTopDraggedOnUIGameObject(DragEventData eventData)
        {
            if (ShouldCacheDragRaycast(eventData))
            {
                CacheDragRaycast(eventData);
            }

            return _cachedDragTopUIGameObject;
        }

        /// <summary>
        /// Compares against the last cached position, so the raycast runs once per distinct finger
        /// position no matter how many handlers ask during that frame.
        /// </summary>
        public bool ShouldCacheDragRaycast(DragEventData eventData)
        {
            return _cachedDragPosition != eventData.currentPosition;
        }

        /// <summary>
        /// The hit with the largest depth on the topmost canvas counts as the top element. An empty result leaves the top
        /// element null, so comparing it with a real object gives false.
        /// </summary>
        public void CacheDragRaycast(DragEventData eventData)
        {
            // The position is stored before the raycast, so even an empty result counts as cached
            // for this spot.
            _cachedDragPosition = eventData.currentPosition;

            EventSystem eventSystem = EventSystem.current;
            var pointerEventData = new PointerEventData(eventSystem);
            pointerEventData.position = eventData.currentPosition;

            // A fresh list each time, so results from an earlier position never mix in.
            _cachedDragRaycastResults = new List<RaycastResult>();
            eventSystem.RaycastAll(pointerEventData, _cachedDragRaycastResults);

            if (_cachedDragRaycastResults.Count == 0)
            {
                _cachedDragTopUIGameObject = null;
                return;
            }

            // Starts from the first hit and replaces it only with hits that share its raycaster
            // module, sorting layer and sorting order, so hits on other canvases never win.
            // Example: with A (depth 3) listed first, B (depth 5) on the same canvas and C (depth
            // 9) on another canvas, the result is B.
            RaycastResult maxDepthRaycastResult = _cachedDragRaycastResults[0];
            foreach (RaycastResult raycastResult in _cachedDragRaycastResults)
            {
                if (raycastResult.module == maxDepthRaycastResult.module && raycastResult.sortingLayer == maxDepthRaycastResult.sortingLayer
                    && raycastResult.sortingOrder == maxDepthRaycastResult.sortingOrder && maxDepthRaycastResult.depth < raycastResult.depth)
                {
                    maxDepthRaycastResult = raycastResult;
                }
            }

            _cachedDragTopUIGameObject = maxDepthRaycastResult.gameObject;
        }

        public bool IsPressedOnUIGameObject(IPressEventData eventData, GameObject uiGameObject)
        {
            if (ShouldCachePressRaycast(eventData))
            {
                CachePressRaycast(eventData);
            }

            return _cachedPressTopUIGameObject == uiGameObject;
        }

        /// <summary>
        /// Unlike IsPressedOnUIGameObject, this is true for any hit under the press, covered or
        /// not; Find returns a default RaycastResult when nothing matches, and its isValid is
        /// false.
        /// </summary>
        public bool IsPressedOverUIGameObject(IPressEventData eventData, GameObject uiGameObject)
        {
            if (ShouldCachePressRaycast(eventData))
            {
                CachePressRaycast(eventData);
            }

            return _cachedPressRaycastResults.Find(r => r.gameObject == uiGameObject).isValid;
        }

        #region Cache Raycast

        /// <summary>
        /// The first query ever has no cached press, so it always raycasts; after that, only a new
        /// press Id triggers a new raycast.
        /// </summary>
        private bool ShouldCachePressRaycast(IPressEventData eventData)
        {
            return _cachedPressEventData == null || _cachedPressEventData.Id != eventData.Id;
        }

        private void CachePressRaycast(IPressEventData eventData)
        {
            // Stored before the raycast, so repeated queries for this press skip it even when
            // nothing was hit.
            _cachedPressEventData = eventData;

            EventSystem eventSystem = EventSystem.current;
            var pointerEventData = new PointerEventData(eventSystem);
            pointerEventData.position = eventData.Position;

            _cachedPressRaycastResults = new List<RaycastResult>();
            eventSystem.RaycastAll(pointerEventData, _cachedPressRaycastResults);

            if (_cachedPressRaycastResults.Count == 0)
            {
                _cachedPressTopUIGameObject = null;
                return;
            }

            // Same top-hit selection as CacheDragRaycast, applied to the press position.
            RaycastResult maxDepthRaycastResult = _cachedPressRaycastResults[0];
            foreach (RaycastResult raycastResult in _cachedPressRaycastResults)
            {
                if (raycastResult.module == maxDepthRaycastResult.module && raycastResult.sortingLayer == maxDepthRaycastResult.sortingLayer
                    && raycastResult.sortingOrder == maxDepthRaycastResult.sortingOrder && maxDepthRaycastResult.depth < raycastResult.depth)
                {
                    maxDepthRaycastResult = raycastResult;
                }
            }

            _cachedPressTopUIGameObject = maxDepthRaycastResult.gameObject;
        }

        #endregion

        #region Input Handler Registration

        /// <summary>
        /// Adding the same handler twice leaves two entries. List.Sort is not stable, so handlers
        /// with equal priority may run in any order relative to each other.
        /// </summary>
        public void SubscribeToPress(IPressInputHandler handler)
        {
            _pressHandlers.Add(handler);
            _pressHandlers.Sort((IPressInputHandler lhs, IPressInputHandler rhs) =>
                lhs.PressHandlingPriority.CompareTo(rhs.PressHandlingPriority));
        }

        /// <summary>
        /// Remove drops only the first matching entry and does nothing if the handler was never
        /// added.
        /// </summary>
        public void UnsubscribeFromPress(IPressInputHandler handler)
        {
            _pressHandlers.Remove(handler);
        }

        public void SubscribeToScroll(IScrollInputHandler handler)
        {
            _scrollHandlers.Add(handler);
            _scrollHandlers.Sort((IScrollInputHandler lhs, IScrollInputHandler rhs) =>
                lhs.ScrollHandlingPriority.CompareTo(rhs.ScrollHandlingPriority));
        }

        public void UnsubscribeFromScroll(IScrollInputHandler handler)
        {
            _scrollHandlers.Remove(handler);
        }

        public void SubscribeToTwoFingerDrag(ITwoFingerDragInputHandler handler)
        {
            _twoFingerDragHandlers.Add(handler);
            _twoFingerDragHandlers.Sort((ITwoFingerDragInputHandler lhs, ITwoFingerDragInputHandler rhs) =>
                lhs.TwoFingerDragHandlingPriority.CompareTo(rhs.TwoFingerDragHandlingPriority));
        }

        public void UnsubscribeFromTwoFingerDrag(ITwoFingerDragInputHandler handler)
        {
            _twoFingerDragHandlers.Remove(handler);
        }

        public void SubscribeToBackButton(IBackButtonInputHandler handler)
        {
            _backButtonHandlers.Add(handler);
            _backButtonHandlers.Sort((IBackButtonInputHandler lhs, IBackButtonInputHandler rhs) =>
                lhs.BackButtonHandlingPriority.CompareTo(rhs.BackButtonHandlingPriority));
        }

        public void UnsubscribeFromBackButton(IBackButtonInputHandler handler)
        {
            _backButtonHandlers.Remove(handler);
        }

        public void SubscribeToDrag(IDragInputHandler handler)
        {
            _dragHandlers.Add(handler);
            _dragHandlers.Sort((IDragInputHandler lhs, IDragInputHandler rhs) =>
                lhs.DragHandlingPriority.CompareTo(rhs.DragHandlingPriority));
        }

        public void UnsubscribeFromDrag(IDragInputHandler handler)
        {
            _dragHandlers.Remove(handler);
        }

        #endregion

        #region Input Handling

        /// <summary>
        /// The back press goes down the sorted list until one handler returns true; the rest are
        /// not called.
        /// </summary>
        private void HandleBackButtonEvent()
        {
            foreach (IBackButtonInputHandler handler in _backButtonHandlers)
            {
                if (handler.HandleBackButtonClicked())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same first-taker rule for drag updates. Adding or removing a handler from inside a
        /// callback changes the list during the foreach, which makes it throw.
        /// </summary>
        private void HandleDragEvent(DragEventData eventData)
        {
            foreach (IDragInputHandler handler in _dragHandlers)
            {
                if (handler.HandleDrag(eventData))
                {
                    break;
                }
            }
        }

        private void HandleDragEndedEvent(DragEventData eventData)
        {
            foreach (IDragInputHandler handler in _dragHandlers)
            {
                if (handler.HandleDragEnded(eventData))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Cancellation cannot be claimed: every drag and two-finger handler is called, so each can
        /// reset its own state.
        /// </summary>
        private void HandleInputCancelledEvent()
        {
            foreach (IDragInputHandler handler in _dragHandlers)
            {
                handler.HandleInputCanceled();
            }

            foreach (ITwoFingerDragInputHandler handler in _twoFingerDragHandlers)
            {
                handler.HandleInputCanceled();
            }
        }

        private void HandleTwoFingerDrag(TwoFingerDragEventData eventData)
        {
            foreach (ITwoFingerDragInputHandler handler in _twoFingerDragHandlers)
            {
                if (handler.HandleTwoFingerDrag(eventData))
                {
                    break;
                }
            }
        }

        private void HandleTwoFingerDragEnd(TwoFingerDragEventData eventData)
        {
            foreach (ITwoFingerDragInputHandler handler in _twoFingerDragHandlers)
            {
                if (handler.HandleTwoFingerDragEnd(eventData))
                {
                    break;
                }
            }
        }

        private void HandleScroll(ScrollEventData eventData)
        {
            foreach (IScrollInputHandler handler in _scrollHandlers)
            {
                if (handler.HandleScroll(eventData))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The provider calls this every frame the finger stays within the drag threshold, passing
        /// the same PressEventData object, so handlers see repeated presses with one Id.
        /// </summary>
        private void HandlePress(PressEventData eventData)
        {
            foreach (IPressInputHandler handler in _pressHandlers)
            {
                if (handler.HandlePress(eventData))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Release of a press that never became a drag, offered in the same first-taker order as
        /// HandlePress.
        /// </summary>
        private void HandleUnpress(PressEventData eventData)
        {
            foreach (IPressInputHandler handler in _pressHandlers)
            {
                if (handler.HandleUnpress(eventData))
                {
                    break;
                }
            }
        }

        #endregion
    }
}
