// Stand-in for UnityEngine.UI.ScrollRect: moves its content by drags and scrolls, keeps it in bounds, raises onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1.0f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 _pointerStartLocalCursor;
        private Vector2 _contentStartPosition;
        private bool _dragging;
        private Vector2 _velocity;
        private Vector2 _prevPosition;
        private Vector2 _prevNormalizedPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // The content's and the view's extents in the view's local space.
        private void GetBounds(out Vector2 contentMin, out Vector2 contentMax, out Vector2 viewMin, out Vector2 viewMax)
        {
            var view = viewRect;
            var viewLocal = view.rect;
            viewMin = viewLocal.min;
            viewMax = viewLocal.max;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = new Vector2(float.MaxValue, float.MaxValue);
            contentMax = new Vector2(float.MinValue, float.MinValue);
            foreach (var corner in corners)
            {
                Vector2 local = view.InverseTransformPoint(corner);
                contentMin = Vector2.Min(contentMin, local);
                contentMax = Vector2.Max(contentMax, local);
            }
        }

        // 0 when the content's left (bottom) edge is at the view's left (bottom) edge, 1 at the other end.
        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            GetBounds(out var contentMin, out var contentMax, out var viewMin, out var viewMax);
            float hiddenLength = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            if (hiddenLength <= 0f)
            {
                return viewMin[axis] > contentMin[axis] + 0.001f ? 1f : 0f;
            }
            return (viewMin[axis] - contentMin[axis]) / hiddenLength;
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            GetBounds(out var contentMin, out var contentMax, out var viewMin, out var viewMax);
            float hiddenLength = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            float newContentMin = viewMin[axis] - value * hiddenLength;
            float offset = newContentMin - contentMin[axis];
            // Unity's ScrollRect also zeroes the velocity on this axis when it moves the content
            // this way; here any leftover velocity keeps moving the content in LateUpdate.
            if (Mathf.Abs(offset) > 0.01f)
            {
                var position = m_Content.anchoredPosition;
                position[axis] += offset * ViewToContentParentScale(axis);
                SetContentAnchoredPosition(position);
            }
        }

        // Offsets measured in the view's space, turned into the content parent's units.
        private float ViewToContentParentScale(int axis)
        {
            var contentParent = m_Content.parent;
            if (contentParent == null)
            {
                return 1f;
            }
            float viewScale = viewRect.lossyScale[axis];
            float parentScale = contentParent.lossyScale[axis];
            return Mathf.Approximately(parentScale, 0f) ? 1f : viewScale / parentScale;
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
            {
                position.x = m_Content.anchoredPosition.x;
            }
            if (!m_Vertical)
            {
                position.y = m_Content.anchoredPosition.y;
            }
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
            }
        }

        public virtual void StopMovement()
        {
            _velocity = Vector2.zero;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null)
            {
                return;
            }
            Vector2 delta = data.scrollDelta;
            // Scroll deltas point down for content that moves up.
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                delta.y = delta.x;
            }
            if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
            {
                delta.x = delta.y;
            }
            if (data.IsScrolling())
            {
                _velocity = Vector2.zero;
            }
            var position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            SetContentAnchoredPosition(position);
            ClampIntoBounds();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            _velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out _pointerStartLocalCursor);
            _contentStartPosition = m_Content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out Vector2 localCursor))
            {
                return;
            }
            var pointerDelta = localCursor - _pointerStartLocalCursor;
            SetContentAnchoredPosition(_contentStartPosition + pointerDelta);
            // Only Clamped movement is held in bounds during a drag here, so Elastic content
            // follows the pointer freely past the edges; Unity's Elastic drag resists with a
            // rubber-band pull once the content passes the view's edges.
            if (m_MovementType == MovementType.Clamped)
            {
                ClampIntoBounds();
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            _dragging = false;
        }

        // Moves the content back so it covers the view as far as it can (Elastic snaps back at once here).
        private void ClampIntoBounds()
        {
            if (m_MovementType == MovementType.Unrestricted || m_Content == null)
            {
                return;
            }
            GetBounds(out var contentMin, out var contentMax, out var viewMin, out var viewMax);
            var position = m_Content.anchoredPosition;
            for (int axis = 0; axis < 2; axis++)
            {
                float offset = 0f;
                if (contentMax[axis] - contentMin[axis] <= viewMax[axis] - viewMin[axis])
                {
                    // Content smaller than the view keeps its top (left) edge at the view's.
                    offset = axis == 0 ? viewMin[axis] - contentMin[axis] : viewMax[axis] - contentMax[axis];
                }
                else if (contentMin[axis] > viewMin[axis])
                {
                    offset = viewMin[axis] - contentMin[axis];
                }
                else if (contentMax[axis] < viewMax[axis])
                {
                    offset = viewMax[axis] - contentMax[axis];
                }
                if (Mathf.Abs(offset) > 0.001f)
                {
                    position[axis] += offset * ViewToContentParentScale(axis);
                    if (!_dragging)
                    {
                        _velocity[axis] = 0f;
                    }
                }
            }
            SetContentAnchoredPosition(position);
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            float deltaTime = Time.unscaledDeltaTime;
            if (!_dragging && _velocity != Vector2.zero)
            {
                var position = m_Content.anchoredPosition;
                if (m_Inertia)
                {
                    _velocity *= Mathf.Pow(m_DecelerationRate, deltaTime);
                    if (Mathf.Abs(_velocity.x) < 1)
                    {
                        _velocity.x = 0;
                    }
                    if (Mathf.Abs(_velocity.y) < 1)
                    {
                        _velocity.y = 0;
                    }
                    position += _velocity * deltaTime;
                }
                else
                {
                    _velocity = Vector2.zero;
                }
                SetContentAnchoredPosition(position);
            }
            if (!_dragging)
            {
                ClampIntoBounds();
            }
            if (_dragging && m_Inertia && deltaTime > 0f)
            {
                var newVelocity = (m_Content.anchoredPosition - _prevPosition) / deltaTime;
                _velocity = Vector2.Lerp(_velocity, newVelocity, deltaTime * 10);
            }
            var normalized = normalizedPosition;
            if (m_Content.anchoredPosition != _prevPosition || normalized != _prevNormalizedPosition)
            {
                m_OnValueChanged.Invoke(normalized);
            }
            _prevPosition = m_Content.anchoredPosition;
            _prevNormalizedPosition = normalized;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content != null)
            {
                _prevPosition = m_Content.anchoredPosition;
                _prevNormalizedPosition = normalizedPosition;
            }
        }

        protected override void OnDisable()
        {
            _dragging = false;
            _velocity = Vector2.zero;
            base.OnDisable();
        }

        /// <summary>
        /// Empty here; Unity's ScrollRect marks itself dirty for a layout rebuild when its size
        /// changes.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
        }
    }
}
