/*
 * Virtual joystick: the drag position becomes a stick offset clamped to a circle, which is
 * normalized into an input vector and broadcast every frame while the drag lasts. Begin-drag
 * starts the stream, drag updates the stored vector, and end-drag recentres the stick and raises a
 * completion event.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Scripts.UI.Components
{
    [ExecuteInEditMode]
    public class TouchPad : CachedBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public event Action<Vector2> OnUserInput;
        public event Action OnDragEnded;


        [SerializeField]
        private float _radius = default;
        /// <summary>
        /// Below this value the minor axis is snapped to zero when the other axis dominates.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float _axisStickness = default;
        [SerializeField]
        private RectTransform _viewport = default;
        [SerializeField]
        private RectTransform _stick = default;


        private bool _isDragging;
        private Vector2 _input;

        private CanvasManager _canvasManager;


        private void Awake()
        {
            _canvasManager = ServiceLocator.Resolve<CanvasManager>();
        }

        private void ProcessEventData(PointerEventData eventData)
        {
            var mousePosCanvasSpace = _canvasManager.ScreenPointToCanvasWorldPosition(eventData.position);
            var mousePos = _viewport.InverseTransformPoint(mousePosCanvasSpace);

            if (mousePos.magnitude > _radius)
            {
                mousePos = mousePos.normalized * _radius;
            }

            // Dividing by the radius gives components in -1..1; the radius is expected to be
            // positive.
            _input = mousePos / _radius;

            // Worked case with stickiness 0.2: input (0.1, 0.8) becomes (0, 0.8); the y check then
            // sees x already zeroed, so y is kept.
            _input.x = Mathf.Abs(_input.y) > Mathf.Abs(_input.x) && Mathf.Abs(_input.x) < _axisStickness ? 0f : _input.x;
            _input.y = Mathf.Abs(_input.x) > Mathf.Abs(_input.y) && Mathf.Abs(_input.y) < _axisStickness ? 0f : _input.y;

            _stick.localPosition = mousePos;
        }

        private void Update()
        {            
            if (_isDragging)
            {
                // Fires each frame even when the pointer is still, so listeners get a steady input
                // stream.
                OnUserInput?.Invoke(_input);
            }
        }

        protected void OnEnable()
        {
            _isDragging = false;
        }


        public void OnEndDrag(PointerEventData eventData)
        {            
            _stick.localPosition = Vector3.zero;

            _isDragging = false;

            OnDragEnded?.Invoke();
        }

        public void OnDrag(PointerEventData eventData)
        {    
            ProcessEventData(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _isDragging = true;

            ProcessEventData(eventData);
        }
    }
}
