// Stand-in for the Unity engine's RectTransform: anchors, pivot, size and the rect derived from the parent's rect (stubs/UnityEngine, engine core).
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        /// <summary>
        /// In Unity, Edge is used by SetInsetAndSizeFromParentEdge, which this stub lacks.
        /// </summary>
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _anchoredPosition;
        private float _localZ;

        /// <summary>The rect the anchors refer to: the parent's rect, or the screen for a root (a canvas).</summary>
        private Rect ParentRect
        {
            get
            {
                RectTransform parentRect = _parent as RectTransform;
                if (parentRect != null)
                {
                    return parentRect.rect;
                }
                return new Rect(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width, Screen.height);
            }
        }

        private bool IsRoot
        {
            get { return !(_parent is RectTransform); }
        }

        /// <summary>Where an anchored position of zero puts the pivot, in the parent's local space.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect parentRect = ParentRect;
                Vector2 anchor = new Vector2(Mathf.LerpUnclamped(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.LerpUnclamped(_anchorMin.y, _anchorMax.y, _pivot.y));
                return new Vector2(parentRect.xMin + parentRect.width * anchor.x, parentRect.yMin + parentRect.height * anchor.y);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            if (IsRoot)
            {
                return new Vector3(_anchoredPosition.x, _anchoredPosition.y, _localZ);
            }
            Vector2 reference = AnchorReference;
            return new Vector3(reference.x + _anchoredPosition.x, reference.y + _anchoredPosition.y, _localZ);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            if (IsRoot)
            {
                _anchoredPosition = new Vector2(value.x, value.y);
            }
            else
            {
                Vector2 reference = AnchorReference;
                _anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            }
            _localZ = value.z;
        }

        public Rect rect
        {
            get
            {
                Vector2 size;
                if (IsRoot)
                {
                    size = new Vector2(Screen.width, Screen.height);
                }
                else
                {
                    Rect parentRect = ParentRect;
                    size = new Vector2(parentRect.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, parentRect.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
                }
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set
            {
                _anchorMin = value;
                hasChanged = true;
            }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set
            {
                _anchorMax = value;
                hasChanged = true;
            }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set
            {
                _pivot = value;
                hasChanged = true;
            }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set
            {
                _sizeDelta = value;
                hasChanged = true;
            }
        }

        public Vector2 anchoredPosition
        {
            get { return _anchoredPosition; }
            set
            {
                _anchoredPosition = value;
                hasChanged = true;
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(_anchoredPosition.x, _anchoredPosition.y, _localZ); }
            set
            {
                _anchoredPosition = new Vector2(value.x, value.y);
                _localZ = value.z;
                hasChanged = true;
            }
        }

        public Vector2 offsetMin
        {
            get { return _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                _anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
                hasChanged = true;
            }
        }

        public Vector2 offsetMax
        {
            get { return _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                _anchoredPosition += Vector2.Scale(offset, _pivot);
                hasChanged = true;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect parentRect = ParentRect;
            int i = (int)axis;
            float parentSize = i == 0 ? parentRect.width : parentRect.height;
            Vector2 delta = _sizeDelta;
            delta[i] = size - parentSize * (_anchorMax[i] - _anchorMin[i]);
            sizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        /// <summary>
        /// The body is empty here because rect and local position are worked out afresh on each
        /// read, so nothing is cached to refresh. In Unity, this call forces the rect transform's
        /// layout data to recalculate.
        /// </summary>
        public void ForceUpdateRectTransforms()
        {
        }
    }
}
