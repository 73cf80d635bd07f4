/*
 * Shows a copy, cut and paste panel above the selected text of whichever custom-keyboard input
 * field is attached. Attach wires one field to the selection manager, both selector managers and
 * the long-press listener, and Detach undoes this, so only one field is attached at a time. Each
 * LateUpdate hides the panel unless the field has a selection or an active long press. Otherwise
 * it places the panel over the selection, clamped to the field. The buttons call the field's
 * clipboard methods and then reselect the field. Their interactable state follows the field's
 * selection events and the system clipboard.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Scripts.Utils;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    [RequireComponent(typeof(SelectionManager), typeof(InputFieldLongPressListener))]
	public class InputActionPanel : CachedBehaviour, IService
	{
        [SerializeField]
		private InputActionButton _copyButton;
		[SerializeField]
		private InputActionButton _cutButton;
		[SerializeField]
		private InputActionButton _pasteButton;
        [SerializeField]
        private InputActionButton _background;
        [SerializeField]
        private InputSelectorsManager _selectorsManager;
        [SerializeField]
        private InputSingleSelectorManager _singleSelectorManager;
        [SerializeField]
        private RectTransform _actionPanel;

        private InputFieldWithCustomKeyboard _inputField;
        private RectTransform _textComponentRectTransform;
		private SelectionManager _selectionManager;
        private RectTransform _inputFieldRectTransform;
        private InputFieldLongPressListener _inputFieldLongPressListener;
        /// <summary>
        /// Set by a long press so the panel shows even without a selection. Cleared once the caret
        /// moves away from the position recorded at that press.
        /// </summary>
        private bool _isLongPress;
        /// <summary>
        /// -1 means no long press is recorded.
        /// </summary>
        private int _carretPositionDuringLongPress;
        /// <summary>
        /// The extra dispatchers supplied with the attached field, kept so Detach unregisters
        /// exactly those.
        /// </summary>
        private ISelectableEventsDispatcher[] _attachedDispatchers;

		private void Awake()
		{
            _inputFieldLongPressListener = GetComponent<InputFieldLongPressListener>();
            _inputFieldLongPressListener.OnInputLongPressEvent += OnInputFieldLongPress;

            _selectionManager = GetComponent<SelectionManager>();
            _copyButton.onClick.AddListener(OnCopyClicked);
            _cutButton.onClick.AddListener(OnCutClicked);
			_pasteButton.onClick.AddListener(OnPasteClicked);
	        // The panel's own buttons and background stay registered for the component's lifetime,
	        // unlike the per-field dispatchers added in Attach.
	        _selectionManager.RegisterDispatcher(_copyButton);
	        _selectionManager.RegisterDispatcher(_cutButton);
	        _selectionManager.RegisterDispatcher(_pasteButton);
		    _selectionManager.RegisterDispatcher(_background);
		}

        private void OnInputFieldLongPress()
        {
            _isLongPress = true;
            _carretPositionDuringLongPress = _inputField.caretPosition;
        }

        private void LateUpdate()
        {
            // Any caret movement after a long press ends the long-press state, so the panel hides
            // again unless there is a selection.
            if (_isLongPress && _carretPositionDuringLongPress != _inputField.caretPosition)
            {
                _isLongPress = false;
                _carretPositionDuringLongPress = -1;
            }

            // This also covers the time before any Attach, when no field is set.
            if (_inputField.IsNull() || (!_inputField.HasSelection && !_isLongPress))
			{
                _actionPanel.gameObject.SetActive(false);
                return;
			}

            // Set up action panel.

            _actionPanel.gameObject.SetActive(true);

            // Anchor and caret can come in either order: anchor 8 and caret 3 give first 3 and
            // last 8. With no selection, both equal the caret.
            int firstSelectedCharacterIndex = _inputField.selectionAnchorPosition < _inputField.caretPosition
                ? _inputField.selectionAnchorPosition
                : _inputField.caretPosition;

            int lastSelectedCharacterIndex = _inputField.caretPosition > _inputField.selectionAnchorPosition
                ? _inputField.caretPosition
                : _inputField.selectionAnchorPosition;

            var textInfo = _inputField.textComponent.textInfo;

            // The line number and horizontal origin of these two characters decide where the panel
            // goes.
            TMP_CharacterInfo firstSelectedCharacterInfo = textInfo.characterInfo[firstSelectedCharacterIndex];
            TMP_CharacterInfo lastSelectedCharacterInfo = textInfo.characterInfo[lastSelectedCharacterIndex];

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. Corners 0 and
            // 2 bound the field horizontally, and corner 1 gives its top edge.
            var inputFieldCorners = new Vector3[4];
            _inputFieldRectTransform.GetWorldCorners(inputFieldCorners);
            var inputFieldBottomLeftInTextLocalPosition = _textComponentRectTransform.InverseTransformPoint(inputFieldCorners[0]);
            var inputFieldTopRightInTextLocalPosition = _textComponentRectTransform.InverseTransformPoint(inputFieldCorners[2]);

            // Clamp panel position between origins from selection borders and input field rect transform borders.

            float textPositionX = firstSelectedCharacterInfo.lineNumber == lastSelectedCharacterInfo.lineNumber
                ? Mathf.Lerp(Mathf.Max(firstSelectedCharacterInfo.origin, inputFieldBottomLeftInTextLocalPosition.x), Mathf.Min(lastSelectedCharacterInfo.origin, inputFieldTopRightInTextLocalPosition.x), 0.5f)
                : 0;

            // Vertically the panel sits one line height above the ascender of the selection's
            // first line, in text-local units.
            float textPositionY = textInfo.lineInfo[firstSelectedCharacterInfo.lineNumber].ascender + textInfo.lineInfo[firstSelectedCharacterInfo.lineNumber].lineHeight;

            // When the selection stays on one line, x is the midpoint of the first and last
            // origins, each clamped into the field. For example, origins 20 and 180 in a field
            // spanning 0 to 150 give (20 + 150) / 2 = 85. When the selection spans several lines,
            // x is the text's local 0. The point is then converted from text space to world space.
            var worldPosition = _textComponentRectTransform.TransformPoint(textPositionX, textPositionY, 0);

            // Clamp panel y position inside of input field

            worldPosition.y = Mathf.Min(worldPosition.y, inputFieldCorners[1].y);

            // y has just been capped at the field's top edge (corner 1), so the panel never rises
            // above the field. The position is written only when it has changed measurably, so an
            // unchanged panel is not reassigned every frame.
            if (Vector3.Distance(_actionPanel.position, worldPosition) > 0.00001f)
                _actionPanel.position = worldPosition;
        }

        /// <summary>
        /// Attaching the field that is already attached does nothing, so its dispatchers are not
        /// registered twice. Otherwise the previous field is detached first, the new one is wired
        /// up and stored, and the buttons' interactable state is reset from its selection and the
        /// clipboard.
        /// </summary>
        public void Attach(InputFieldWithCustomKeyboard inputField, ISelectableEventsDispatcher[] attachDispatchers)
        {
            if (ReferenceEquals(inputField, _inputField))
                return;

            // The panel object is reactivated here because Detach with a field argument
            // deactivates it.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            Detach();

            _attachedDispatchers = attachDispatchers;

            if (_attachedDispatchers != null)
            {
                foreach (var dispatcher in _attachedDispatchers)
                    _selectionManager.RegisterDispatcher(dispatcher);
            }

            _selectionManager.RegisterManagedSelectable(inputField);

            _selectorsManager.Init(inputField);
            _singleSelectorManager.Init(inputField);

            _inputFieldLongPressListener.ListenTo(inputField);

            _inputField = inputField;
            _inputFieldRectTransform = _inputField.GetComponent<RectTransform>();
            _textComponentRectTransform = inputField.textComponent.rectTransform;
            _inputField.onTextSelection.AddListener(OnInputFieldTextSelection);
            _inputField.onEndTextSelection.AddListener(OnInputFieldEndTextSelection);

            _pasteButton.interactable = !string.IsNullOrEmpty(GUIUtility.systemCopyBuffer);
            _copyButton.interactable = _inputField.HasSelection;
            _cutButton.interactable = _inputField.HasSelection;

            _isLongPress = false;
            _carretPositionDuringLongPress = -1;
        }

        /// <summary>
        /// Only the attached field can detach and hide the panel, so a late deselect from a field
        /// that has already been replaced leaves the new one alone.
        /// </summary>
        public void Detach(InputFieldWithCustomKeyboard inputField)
        {
            if (ReferenceEquals(inputField, _inputField))
            {
                Detach();
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Unlike the overload that takes a field, this leaves the panel object's active state
        /// unchanged. It does nothing when no field is attached.
        /// </summary>
        public void Detach()
        {
            if (_inputField.NotNull())
            {
                if (_attachedDispatchers != null)
                {
                    foreach (var dispatcher in _attachedDispatchers)
                        _selectionManager.UnregisterDispatcher(dispatcher);

                    _attachedDispatchers = null;
                }

                _inputField.onEndTextSelection.RemoveListener(OnInputFieldEndTextSelection);
                _inputField.onTextSelection.RemoveListener(OnInputFieldTextSelection);

                var tmpInputField = _inputField;

                _inputField = null;
                _textComponentRectTransform = null;

                _selectionManager.UnregisterManagedSelectable(tmpInputField);
                _inputFieldLongPressListener.StopListeningTo(tmpInputField);
            }
        }

        /// <summary>
        /// Ending a text selection disables copy and cut; starting one enables them again.
        /// </summary>
        private void OnInputFieldEndTextSelection(string newValue, int selectionStart, int selectionEnd)
        {
            _copyButton.interactable = false;
            _cutButton.interactable = false;
        }

        private void OnInputFieldTextSelection(string value, int selectionStart, int selectionEnd)
        {
            _copyButton.interactable = true;
            _cutButton.interactable = true;
        }

        private void OnPasteClicked()
        {
            _inputField.PasteTextFromClipboard();
            // Paste is re-enabled from the clipboard after every clipboard action, since cut and
            // copy may have just filled it.
            _pasteButton.interactable = !string.IsNullOrEmpty(GUIUtility.systemCopyBuffer);

            // Make sure that input field is remains selected after clipboard operations. 
            _inputField.Select();
        }

        private void OnCutClicked()
        {
            _inputField.CutSelectedTextIntoClipboard();
			_pasteButton.interactable = !string.IsNullOrEmpty(GUIUtility.systemCopyBuffer);

            // Make sure that input field is remains selected after clipboard operations. 
			_inputField.Select();
        }

		private void OnCopyClicked()
		{
            _inputField.CopySelectedTextToClipboard();
			_pasteButton.interactable = !string.IsNullOrEmpty(GUIUtility.systemCopyBuffer);

            // Make sure that input field is remains selected after clipboard operations. 
            _inputField.Select();
		}

        public Type ServiceType
        {
            get { return GetType(); }
        }
    }
}
