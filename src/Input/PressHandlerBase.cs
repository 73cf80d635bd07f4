/*
 * Base for scene objects that react to a long press; a subclass supplies a priority and decides in
 * ProcessGameObjectHit what to do with the 3D object that was hit. Awake looks up the camera and
 * managers, Start subscribes to InputManager's press list, and OnDestroy unsubscribes. The
 * provider repeats HandlePress every frame while the finger holds still, so the raycast first runs
 * once the press has lasted MinPressTime. A successful press is recorded so it is not acted on
 * twice.
 */
using Scripts.UI;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.Input
{
    public abstract class PressHandlerBase : MonoBehaviour, IPressInputHandler
    {
        public LayerMask RaycastMask;
        public float RaycastMaxDistance = 10f;
        public float MinPressTime = 1f;

        protected Camera _camera;
        protected InputManager _inputManager;
        protected CanvasManager _canvasManager;
        protected PressEventData EventData;
        protected bool IsAwaitingToProcess;
        /// <summary>
        /// -1 means no press has been handled yet.
        /// </summary>
        private int _lastPressId = -1;
        protected RaycastHit GameObjectRaycastHit;

        public abstract int PressHandlingPriority { get; }
        protected abstract bool ProcessGameObjectHit(GameObject obj);

        protected virtual void Awake()
        {
            _camera = ServiceLocator.Resolve<SceneComponents>().mindMapCamera;
            _inputManager = ServiceLocator.Resolve<InputManager>();
            _canvasManager = ServiceLocator.Resolve<CanvasManager>();
        }

        protected virtual void Start()
        {
            _inputManager.SubscribeToPress(this);
        }

        protected virtual void OnDestroy()
        {
            if (_inputManager != null)
            {
                _inputManager.UnsubscribeFromPress(this);
            }
        }

        protected virtual bool CanHandlePressEvent(PressEventData eventData)
        {
            return eventData != null && gameObject.activeInHierarchy &&
                   !_canvasManager.IsOverlapedByUI(eventData.Position);
        }

        public virtual bool HandlePress(PressEventData eventData)
        {
            // A new press id clears the flag left by the previous touch, even when this press is
            // then rejected.
            if (EventData == null || EventData.Id != eventData.Id)
            {
                IsAwaitingToProcess = false;
            }

            EventData = eventData;

            if (!CanHandlePressEvent(eventData))
            {
                return false;
            }

            // Example with MinPressTime 1: a press held 0.4 s returns false, and lower-priority
            // handlers still see it. From 1 s on, the raycast runs each frame until it succeeds;
            // after that the stored id makes later frames of the same press return false.
            if (eventData.PressTime < MinPressTime || _lastPressId == eventData.Id)
            {
                return false;
            }

            IsAwaitingToProcess = true;
            return ProcessPressEvent(eventData);
        }

        public virtual bool HandleUnpress(PressEventData eventData)
        {
            // A release is processed only if the press already passed the time and UI checks; after
            // the press succeeded, the release is taken without acting again.
            return IsAwaitingToProcess && CanHandlePressEvent(eventData)
                   && (_lastPressId == eventData.Id || ProcessPressEvent(eventData));
        }

        private bool ProcessPressEvent(PressEventData eventData)
        {
            // Casts from the scene camera through the press position. A miss within
            // RaycastMaxDistance on RaycastMask, or a refusal by the subclass, returns false and
            // leaves _lastPressId unchanged.
            Ray ray = _camera.ScreenPointToRay(eventData.Position);
            if (!Physics.Raycast(ray, out GameObjectRaycastHit, RaycastMaxDistance, RaycastMask.value)
                || !ProcessGameObjectHit(GameObjectRaycastHit.transform.gameObject))
            {
                return false;
            }

            _lastPressId = eventData.Id;
            return true;
        }
    }
}
