/*
 * Slides a movable RectTransform up so the selected input field stays above the on-screen
 * keyboard, and slides it back when nothing is selected. Each listed field reports selection and
 * deselection. Selecting starts or restarts the AdjustToView coroutine. Deselecting clears
 * _selectedInputField, which ends the coroutine's outer loop and runs the return animation. When
 * the field plus its margins is taller than the visible area, the field itself is shrunk, and
 * TryRecoverSize later restores it.
 */
using System.Collections;
using System.Collections.Generic;
using Scripts.UI;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    public class InputFieldToViewAdjuster : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _moveableObject;

        [SerializeField] 
        private List<AdjustToViewInputField> _inputFields = new List<AdjustToViewInputField>();
        
        private Coroutine _adjustPositionCoroutine;
        
        private AdjustToViewInputField _selectedInputField;

        private CanvasManager _canvasManager;

        /// <summary>
        /// Resting position to return to. It is captured in Awake and when a fresh adjustment
        /// starts, and restored on disable.
        /// </summary>
        private Vector3 _moveableObjectInitialPosition;

        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills bottom-left, top-left, top-right and
        /// bottom-right in that order.
        /// </summary>
        private readonly Vector3[] _inputFieldWorldCorners = new Vector3[4];

        private void Awake()
        {
            _moveableObjectInitialPosition = _moveableObject.position;
            _canvasManager = ServiceLocator.Resolve<CanvasManager>();
            
            _inputFields.ForEach(inputField =>
            { 
                inputField.OnInputFieldSelectedEvent += OnInputFieldSelected;
            });
            
            _inputFields.ForEach(inputField =>
            { 
                inputField.OnInputFieldDeselectedEvent += OnInputFieldDeselected;
            });
        }

        private void OnDisable()
        {
            //reset the state in which we maybe left the moveable object
            _adjustPositionCoroutine = null;
            _moveableObject.position = _moveableObjectInitialPosition;
        }

        private void OnInputFieldDeselected(AdjustToViewInputField inputField)
        {
            inputField.TryRecoverSize();
            
            if (object.ReferenceEquals(inputField, _selectedInputField))
            {
                _selectedInputField = null;
            }
        }

        private void OnInputFieldSelected(AdjustToViewInputField inputField)
        {
            _selectedInputField = inputField;

            if (_adjustPositionCoroutine == null)
            {
                // Captured only when no adjustment is running, so switching between fields keeps
                // the original resting position rather than an already shifted one.
                _moveableObjectInitialPosition = _moveableObject.position;
                _adjustPositionCoroutine = StartCoroutine(AdjustToView());
            }
            else
            {
                StopCoroutine(_adjustPositionCoroutine);
                _adjustPositionCoroutine = StartCoroutine(AdjustToView());
            }
        }

        private IEnumerator AdjustToView()
        {
            var lerp = 0f;
            var lerpStep = 2f;
            
            while (MonoBehaviourUtils.NotNull(_selectedInputField))
            {
                var screenHeight = Screen.height;
                var screenWidth = Screen.width;
                
                var keyboardHeight = -1;
                
                // Loops until the keyboard height reads the same on two successive frames, so the
                // layout is computed from a settled value rather than one still changing.
                while (keyboardHeight != MobileInputKeyboard.KeyboardHeight)
                {
                    keyboardHeight = MobileInputKeyboard.KeyboardHeight;
                    yield return null;
                }

                // The selection may have been cleared during the wait.
                if (MonoBehaviourUtils.IsNull(_selectedInputField))
                {
                    break;
                }

                var viewBottomWorld = _canvasManager.ScreenPointToCanvasWorldPosition(new Vector2(0, keyboardHeight));
                var viewTopWorld = _canvasManager.ScreenPointToCanvasWorldPosition(new Vector2(0,Screen.height));
                
                _selectedInputField.AdjustmentTarget.GetWorldCorners(_inputFieldWorldCorners);
                
                var marginBottomVector = _moveableObject.TransformVector(Vector3.down * _selectedInputField.MarginBottom);
                
                var inputFieldBottomWorld = _inputFieldWorldCorners[0];

                // Vertical shift that puts the field's bottom edge plus its bottom margin at the
                // keyboard top; a positive value moves up.
                var inputFieldTranslation = viewBottomWorld - (inputFieldBottomWorld + marginBottomVector);
                
                // A downward shift is clamped so the object never ends below its initial position.
                // For example, with initial y 0, current y 300 and a needed shift of -500, the
                // shift becomes -300.
                if (inputFieldTranslation.y <= 0f)
                {  
                    inputFieldTranslation.y = Mathf.Max(inputFieldTranslation.y, _moveableObjectInitialPosition.y - _moveableObject.position.y);
                }

                var marginTopVector = _moveableObject.TransformVector(Vector3.up * _selectedInputField.MarginTop);
                
                var inputFieldTopWorld = _inputFieldWorldCorners[1];

                // After the shift, the field's top plus its top margin would pass the screen top,
                // meaning the field is taller than the view.
                if (viewTopWorld.y < (inputFieldTranslation + inputFieldTopWorld + marginTopVector).y)
                {
                    var viewHeight = Mathf.Abs(viewTopWorld.y - viewBottomWorld.y);
                    var inputFieldHeight = Mathf.Abs((inputFieldTopWorld.y + marginTopVector.y) - (inputFieldBottomWorld.y + marginBottomVector.y));

                    // This is negative when the field does not fit. For example, a view of 600 and
                    // a field of 800 give -200, which is converted to local units and subtracted
                    // from the field's height.
                    var heightReduction = viewHeight - inputFieldHeight;
                    if (heightReduction < 0f)
                    {
                        var heightReductionLocal =
                            _selectedInputField.AdjustmentTarget.InverseTransformVector(Vector2.up * heightReduction);
                        
                        var newSize = _selectedInputField.AdjustmentTarget.GetSize();
                        newSize.y += heightReductionLocal.y;
                        
                        var newPosition = _selectedInputField.AdjustmentTarget.localPosition;
                        newPosition.y += heightReductionLocal.y * (1 - _selectedInputField.AdjustmentTarget.pivot.y);

                        _selectedInputField.AdjustPositionAndSize(newPosition, newSize);
                    }
                }
                else if (_selectedInputField.IsRecoveringSize == false)
                {
                    _selectedInputField.TryRecoverSize();
                }

                // The target is computed once per pass. The inner loop eases toward it at lerpStep
                // (2) per second, so each move takes about half a second.
                var targetPosition = _moveableObject.position;
                targetPosition.y += inputFieldTranslation.y;
                lerp = 0f;
                var initialPosition = _moveableObject.position;

                // Holds the pose until the selection, size recovery, keyboard height or screen
                // size changes; then the outer loop recomputes.
                while (MonoBehaviourUtils.NotNull(_selectedInputField) &&
                       _selectedInputField.IsRecoveringSize == false &&
                       keyboardHeight == MobileInputKeyboard.KeyboardHeight && 
                       screenHeight == Screen.height && 
                       screenWidth == Screen.width)
                {
                    yield return null;

                    if (lerp >= 1f)
                    {
                        yield return 0.25f;
                        continue;
                    }

                    lerp += lerpStep * Time.deltaTime;

                    _moveableObject.position = Vector3.Lerp(initialPosition, targetPosition, lerp);
                }

                yield return 0.25f;
            }
                
            // Reached once no field is selected. Eases back from the current position to the
            // stored initial position over about half a second.
            lerp = 0f;
            var moveableObjectPosition = _moveableObject.position;
                
            while (lerp < 1f)
            {
                yield return null;
                lerp += lerpStep * Time.deltaTime;
                _moveableObject.position = Vector3.Lerp(moveableObjectPosition, _moveableObjectInitialPosition, lerp);
            }
        }
    }
}
