/*
 * Animates an input field's RectTransform toward a position and size given by another component,
 * then back to its resting layout. AdjustPositionAndSize records the resting layout only while no
 * animation handle is held, which is before the first adjustment and after a disable. Repeated
 * adjustments therefore still return to that earlier snapshot. TryRecoverSize animates the offsets
 * back, and OnDisable snaps them back at once. The selected and deselected events forward the
 * field's own selection changes so that an outside controller can decide when to call these
 * methods.
 */
using System;
using System.Collections; // IEnumerator
using UnityEngine;
using Scripts.Utils; // UIExtensions

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    [RequireComponent(typeof(InputFieldWithCustomKeyboard))]
    public class AdjustToViewInputField : MonoBehaviour
    {
        /// <summary>
        /// This component never reads these margins itself; MarginTop and MarginBottom only expose
        /// them, chosen by the current screen orientation.
        /// </summary>
        [SerializeField]
        private float _portraitMarginTop;
        [SerializeField]
        private float _portraitMarginBottom;
        [SerializeField]
        private float _landscapeMarginTop;
        [SerializeField]
        private float _landscapeMarginBottom;

        /// <summary>
        /// When set, every adjustment, recovery and disable reset returns early, and the rect is
        /// never changed.
        /// </summary>
        [SerializeField]
        private bool _ignoreSizeAdjustment;

        private InputFieldWithCustomKeyboard _inputField;
        private RectTransform _cachedRectTransform; // The input field's RectTransform. Used in Adjust, RecoverInitials and FillSize functions.
        private Vector3 _initialLocalPosition; // Used in animation.
        private Vector2 _initialSize; // Used in animation.
        private Coroutine _animationCoroutine; // Playing during animation.
        private Vector2 _initialOffsetMax;
        private Vector2 _initialOffsetMin;

        public event Action<AdjustToViewInputField> OnInputFieldSelectedEvent;
        public event Action<AdjustToViewInputField> OnInputFieldDeselectedEvent;

        public float MarginTop
        {
            // Landscape means width is greater than height, so a square screen counts as portrait.
            get { return Screen.width > Screen.height ? _landscapeMarginTop : _portraitMarginTop; }
        }

        public float MarginBottom
        {
            get { return Screen.width > Screen.height ? _landscapeMarginBottom : _portraitMarginBottom; }
        }

        public RectTransform AdjustmentTarget
        {
            get { return _cachedRectTransform; }
        }

        public bool IsRecoveringSize { get; private set; }
        /// <summary>
        /// True from the start of an adjustment until a recovery finishes or the component is
        /// disabled. TryRecoverSize does nothing while it is false.
        /// </summary>
        private bool IsSizeAndPositionAltered { get; set; } // Returns true in case the Input Field is occupying a screen which is different from the usual one.

        private void Awake()
        {
            _inputField = GetComponent<InputFieldWithCustomKeyboard>();
            _inputField.onDeselect.AddListener(OnInputFieldDeselected);
            _inputField.onSelect.AddListener(OnInputFieldSelected);

            _cachedRectTransform = GetComponent<RectTransform>();
            // Records the layout as set up in the scene, before any adjustment.
            FillInitialValues();
        }

        private void FillInitialValues()
        {
            _initialLocalPosition = _cachedRectTransform.localPosition;
            _initialSize = _cachedRectTransform.GetSize();
            _initialOffsetMax = _cachedRectTransform.offsetMax;
            _initialOffsetMin = _cachedRectTransform.offsetMin;
        }

        private void OnInputFieldSelected(string arg0)
        {
            if (OnInputFieldSelectedEvent != null)
            {
                OnInputFieldSelectedEvent(this);
            }
        }

        private void OnInputFieldDeselected(string arg0)
        {
            if (OnInputFieldDeselectedEvent != null)
            {
                OnInputFieldDeselectedEvent(this);
            }
        }

        private void OnDisable()
        {
            if (_ignoreSizeAdjustment)
                return;

            // Snaps back without animation. The handle is cleared so the next adjustment takes a
            // fresh snapshot.
            _cachedRectTransform.offsetMin = _initialOffsetMin;
            _cachedRectTransform.offsetMax = _initialOffsetMax;

            _animationCoroutine = null;
            IsRecoveringSize = false;
            IsSizeAndPositionAltered = false;
        }

        public void AdjustPositionAndSize(Vector3 newLocalPosition, Vector2 newSize)
        {
            if (_ignoreSizeAdjustment)
                return;

            IsRecoveringSize = false;
            IsSizeAndPositionAltered = true;

            // The handle is never cleared when an animation finishes, so it is null only before
            // the first adjustment and after OnDisable. Only then is the snapshot refreshed.
            // Otherwise any running animation is stopped and the earlier snapshot is kept.
            if (_animationCoroutine == null)
            {
                FillInitialValues();
            }
            else
            {
                StopCoroutine(_animationCoroutine);
            }

            _animationCoroutine = StartCoroutine(AnimateAdjust(newLocalPosition, newSize));
        }

        public void TryRecoverSize()
        {
            if (_ignoreSizeAdjustment)
                return;

            if (IsRecoveringSize || !IsSizeAndPositionAltered)
                return;

            // The handle is non-null here, because IsSizeAndPositionAltered becomes true only in
            // AdjustPositionAndSize, which always stores a handle.
            StopCoroutine(_animationCoroutine);

            IsRecoveringSize = true;
            _animationCoroutine = StartCoroutine(RecoverInitials());
        }

        /// <summary>
        /// Lerps from wherever the rect is now, so a replacement animation carries on from the
        /// current spot. With lerpStep at 2, the animation takes about half a second: at 60 fps,
        /// lerp grows by about 0.033 per frame and passes 1 after about 30 frames. Lerp clamps t,
        /// so the last frame lands exactly on the target.
        /// </summary>
        private IEnumerator AnimateAdjust(Vector3 newLocalPosition, Vector2 newSize)
        {
            float lerp = 0;
            float lerpStep = 2.0f;

            var localPosition = _cachedRectTransform.localPosition;
            var size = _cachedRectTransform.GetSize();

            while (lerp < 1.0f)
            {
                lerp += lerpStep * Time.deltaTime;
                _cachedRectTransform.localPosition = Vector3.Lerp(localPosition, newLocalPosition, lerp);
                _cachedRectTransform.SetSize(Vector2.Lerp(size, newSize, lerp));

                yield return null;
            }
        }

        /// <summary>
        /// Restores offsets rather than position and size, so both edges return exactly to the
        /// snapshot. The Vector3 lerp results convert back to Vector2, dropping z.
        /// </summary>
        private IEnumerator RecoverInitials()
        {
            float lerp = 0;
            float lerpStep = 2.0f;

            var offsetMin = _cachedRectTransform.offsetMin;
            var offsetMax = _cachedRectTransform.offsetMax;

            while (lerp < 1.0f)
            {
                lerp += lerpStep * Time.deltaTime;
                _cachedRectTransform.offsetMin = Vector3.Lerp(offsetMin, _initialOffsetMin, lerp);
                _cachedRectTransform.offsetMax = Vector3.Lerp(offsetMax, _initialOffsetMax, lerp);

                yield return null;
            }

            // The flags clear only after the final frame, so TryRecoverSize calls made during the
            // animation are ignored.
            IsSizeAndPositionAltered = false;
            IsRecoveringSize = false;
        }
    }
}
