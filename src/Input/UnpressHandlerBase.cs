/*
 * Base for scene objects that react to a tap release. A press over the scene only arms the
 * handler; the raycast and the subclass callback run when the finger is lifted. It resolves the
 * same services and subscribes and unsubscribes the same way as PressHandlerBase, but it has no
 * minimum press time and keeps no record of handled presses.
 */
using Scripts.UI;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.Input
{
    public abstract class UnpressHandlerBase : MonoBehaviour, IPressInputHandler
    {
        public LayerMask RaycastMask;
        public float RaycastMaxDistance = 10f;

        protected Camera _camera;
        protected InputManager _inputManager;
        protected CanvasManager _canvasManager;
        protected PressEventData EventData;
        protected bool IsAwaitingToProcess;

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

        private bool CanHandlePressEvent(PressEventData eventData)
        {
            return eventData != null && gameObject.activeInHierarchy &&
                   !_canvasManager.IsOverlapedByUI(eventData.Position);
        }

        public virtual bool HandlePress(PressEventData eventData)
        {
            // The arming flag belongs to one press id, so a new touch starts disarmed.
            if (EventData == null || EventData.Id != eventData.Id)
            {
                IsAwaitingToProcess = false;
            }

            EventData = eventData;

            if (!CanHandlePressEvent(eventData))
            {
                return false;
            }

            IsAwaitingToProcess = true;

            // Always false, so arming never stops lower-priority handlers from seeing the press.
            return false;
        }

        public bool HandleUnpress(PressEventData eventData)
        {
            // A release counts only if this press was armed and the handler is still active and
            // not covered by UI at the press position; the flag stays set until the next press id.
            return IsAwaitingToProcess && CanHandlePressEvent(eventData) && ProcessUnpressEvent(eventData);
        }

        private bool ProcessUnpressEvent(PressEventData eventData)
        {
            // Returns true only when the ray hits something on RaycastMask within range and the
            // subclass accepts it, which keeps the release from reaching later handlers.
            Ray ray = _camera.ScreenPointToRay(eventData.Position);
            if (!Physics.Raycast(ray, out GameObjectRaycastHit, RaycastMaxDistance, RaycastMask.value) ||
                !ProcessGameObjectHit(GameObjectRaycastHit.transform.gameObject))
            {
                return false;
            }

            return true;
        }
    }
}
