// Stand-in for TextMesh Pro's input field (TMPro.TMP_InputField): text, caret and selection, focus, and their events. No keyboard.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        [Serializable]
        public class TextSelectionEvent : UnityEvent<string, int, int> { }

        [SerializeField] protected RectTransform m_TextViewport;
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_OnFocusSelectAll = true;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private TextSelectionEvent m_OnTextSelection = new TextSelectionEvent();
        [SerializeField] private TextSelectionEvent m_OnEndTextSelection = new TextSelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;

        private bool _isFocused;
        private int _caretPosition;
        private int _anchorPosition;
        private bool _hadSelection;
        private int _lastSelectionStart;
        private int _lastSelectionEnd;

        public RectTransform textViewport { get { return m_TextViewport; } set { m_TextViewport = value; } }

        public TMP_Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        /// <summary>
        /// The content type here only decides whether the label is masked. TMP also derives line
        /// type, character validation and keyboard type from it, so rules such as digits only or
        /// single line are not enforced by this stub.
        /// </summary>
        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                UpdateLabel();
            }
        }

        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }

        public bool multiLine => m_LineType == LineType.MultiLineNewline || m_LineType == LineType.MultiLineSubmit;

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
                {
                    text = m_Text.Substring(0, m_CharacterLimit);
                }
            }
        }

        public bool onFocusSelectAll { get { return m_OnFocusSelectAll; } set { m_OnFocusSelectAll = value; } }

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }
        public SelectionEvent onSelect { get { return m_OnSelect; } set { m_OnSelect = value; } }
        public SelectionEvent onDeselect { get { return m_OnDeselect; } set { m_OnDeselect = value; } }
        public TextSelectionEvent onTextSelection { get { return m_OnTextSelection; } set { m_OnTextSelection = value; } }
        public TextSelectionEvent onEndTextSelection { get { return m_OnEndTextSelection; } set { m_OnEndTextSelection = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool isFocused => _isFocused;

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        protected virtual void SetText(string value, bool sendCallback = true)
        {
            value = value ?? string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            if (value == m_Text)
            {
                return;
            }
            m_Text = value;
            _caretPosition = Mathf.Clamp(_caretPosition, 0, m_Text.Length);
            _anchorPosition = Mathf.Clamp(_anchorPosition, 0, m_Text.Length);
            UpdateLabel();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // The caret and selection count characters of the text (no rich text in the field), so string and character positions agree.
        public int caretPosition
        {
            get { return _caretPosition; }
            set
            {
                _caretPosition = ClampPosition(value);
                _anchorPosition = _caretPosition;
            }
        }

        public int selectionAnchorPosition
        {
            get { return _anchorPosition; }
            set { _anchorPosition = ClampPosition(value); }
        }

        public int selectionFocusPosition
        {
            get { return _caretPosition; }
            set { _caretPosition = ClampPosition(value); }
        }

        public int stringPosition
        {
            get { return caretPosition; }
            set { caretPosition = value; }
        }

        public int selectionStringAnchorPosition
        {
            get { return selectionAnchorPosition; }
            set { selectionAnchorPosition = value; }
        }

        public int selectionStringFocusPosition
        {
            get { return selectionFocusPosition; }
            set { selectionFocusPosition = value; }
        }

        private int ClampPosition(int position)
        {
            return Mathf.Clamp(position, 0, m_Text.Length);
        }

        public void MoveTextEnd(bool shift)
        {
            _caretPosition = m_Text.Length;
            if (!shift)
            {
                _anchorPosition = _caretPosition;
            }
        }

        public void MoveTextStart(bool shift)
        {
            _caretPosition = 0;
            if (!shift)
            {
                _anchorPosition = _caretPosition;
            }
        }

        public void ForceLabelUpdate()
        {
            UpdateLabel();
        }

        // The label shows the text (masked for passwords); the placeholder shows while the text is empty.
        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                // Only Password is masked here. In TMP a Pin field is shown masked as well.
                m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (m_TextComponent == null || !IsActive() || !IsInteractable() || _isFocused)
            {
                return;
            }
            // Focus takes effect at once here, so isFocused is already true when this returns. TMP
            // only requests activation, and the field becomes focused in a later LateUpdate.
            _isFocused = true;
            if (m_OnFocusSelectAll)
            {
                _anchorPosition = 0;
                _caretPosition = m_Text.Length;
            }
            else
            {
                MoveTextEnd(false);
            }
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!_isFocused)
            {
                return;
            }
            _isFocused = false;
            if (clearSelection)
            {
                _anchorPosition = _caretPosition;
            }
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            // A click only focuses the field here. TMP also places the caret at the clicked
            // character, which this stub does not do.
            ActivateInputField();
        }

        // A submit focuses an unfocused field; on a focused single-line field it submits and ends the edit, as Enter does.
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (!_isFocused)
            {
                ActivateInputField();
                return;
            }
            if (m_LineType != LineType.MultiLineNewline)
            {
                m_OnSubmit.Invoke(m_Text);
                DeactivateInputField();
            }
        }

        /// <summary>
        /// TMP handles typed keys, caret moves and deletion here. With this empty body, the text
        /// changes only through text, SetTextWithoutNotify and characterLimit.
        /// </summary>
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
        }

        /// <summary>
        /// Dragging selects text in TMP, but these drag handlers do nothing. A selection therefore
        /// comes only from the position properties, MoveTextStart and MoveTextEnd, or select-all on
        /// focus.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        // Selection changes of a focused field are reported once per frame.
        protected virtual void LateUpdate()
        {
            int start = Math.Min(_anchorPosition, _caretPosition);
            int end = Math.Max(_anchorPosition, _caretPosition);
            bool hasSelection = _isFocused && start != end;
            if (hasSelection && (!_hadSelection || start != _lastSelectionStart || end != _lastSelectionEnd))
            {
                m_OnTextSelection.Invoke(m_Text, _caretPosition, _anchorPosition);
            }
            else if (!hasSelection && _hadSelection)
            {
                m_OnEndTextSelection.Invoke(m_Text, _caretPosition, _anchorPosition);
            }
            _hadSelection = hasSelection;
            _lastSelectionStart = start;
            _lastSelectionEnd = end;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
