/*
 * List entry for one node tag. It shows the tag name, optionally followed by its reference count,
 * tints its background to show the selected state, and raises an event for a body click and
 * another for a cross button click, each with the item itself as the argument. Setup fills it from
 * a NodeTag, and Clear resets the selection and drops all event handlers.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class TagItem : CachedBehaviour
    {
        [SerializeField] private TextMeshProUGUI _tagNameText;
        [SerializeField] private Button _button;
        [SerializeField] private Button _crossButton;
        [SerializeField] private Image _background;
        
        public event Action<TagItem> OnClickedAction;
        public event Action<TagItem> OnCrossButtonClickedAction;

        private UIColors _uiColors;
        private bool _isSelected;

        public NodeTag TagData { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Uses _uiColors, which is resolved in Awake, so setting this before Awake fails.
                _background.color = value ? _uiColors.TagItemSelected : _uiColors.TagItemNormal;
                _isSelected = value;
            }
        }

        protected void Awake()
        {
            _button.onClick.AddListener(OnClicked);
            _crossButton.onClick.AddListener(OnCrossClicked);
            _uiColors = ServiceLocator.Resolve<UIColors>();
        }

        protected void OnDestroy()
        {
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();
            }
        }

        public void Setup(NodeTag tag, bool isSelected, bool isCrossButtonEnabled, bool isTagCounterEnabled)
        {
            _crossButton.gameObject.SetActive(isCrossButtonEnabled);
            TagData = tag;
            IsSelected = isSelected;
            // The count is appended after three spaces only when the counter is enabled and the
            // count is above zero, for example "Ideas   3"; a count of zero shows the bare name.
            _tagNameText.text = (TagData.ReferencesCount > 0 && isTagCounterEnabled)
                ? $"{tag.Name}   {tag.ReferencesCount}"
                : tag.Name;
            // Rebuilds the text mesh right away so that its size is current in the same frame.
            _tagNameText.ForceMeshUpdate();
        }

        public void Clear()
        {
            IsSelected = false;
            // Dropping the handlers means earlier subscribers do not fire after the item is set up
            // again.
            OnClickedAction = null;
            OnCrossButtonClickedAction = null;
        }

        private void OnCrossClicked()
        {
            if (OnCrossButtonClickedAction != null)
            {
                OnCrossButtonClickedAction(this);
            }
        }

        private void OnClicked()
        {
            if (OnClickedAction != null)
            {
                OnClickedAction(this);
            }
        }
    }
}
