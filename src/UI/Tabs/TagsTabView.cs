/*
 * Unity view that lists a controller's tags as pooled TagItem widgets in a multi-line horizontal
 * layout, with an optional text field and voice button for entering a tag name. RebuildTags
 * returns every widget to the pool and creates one per tag, while OnNewTagAdded appends a single
 * widget. Both raise OnContentUpdatedEvent so containers can resize. An item click goes to the
 * controller first, and the widget's selected look flips afterwards. The controller must be set
 * through Initialize before any tags appear.
 */
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.MindMap.Data;
using Scripts.UI.Components;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using Scripts.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Tabs
{
    public class TagsTabView : TabView<TagsTabController>
    {
        [SerializeField]
        private InputFieldWithCustomKeyboard _newTagInputField = default;

        [SerializeField]
        private GameObjectPool _tagItemsPool = default;

        [SerializeField]
        private MultipleHorizontalLayoutGroup _itemsLayoutGroup = default;

        [SerializeField]
        private ScrollRect _tagsScrollRect = default;

        [SerializeField]
        private VoiceInputButton _tagVoiceInputButton = default;

        [SerializeField]
        private GameObject _noTagsLabel = default;

        /// <summary>
        /// Maps each tag name to its live widget for SetTagSelected; emptied together with the pool
        /// on each rebuild.
        /// </summary>
        private readonly Dictionary<string, TagItem> _tagItems = new Dictionary<string, TagItem>();

        public event Action OnContentUpdatedEvent;

        /// <summary>
        /// True when the laid-out items extend past the layout group's viewport.
        /// </summary>
        public bool IsScrollEnabled 
        {
            get
            {
                return _itemsLayoutGroup.OutOfViewPortBounds;
            }
        }

        /// <summary>
        /// How many lines the layout group keeps active for tags.
        /// </summary>
        public int MaxTagLinesNumber
        {
            get
            {
                return _itemsLayoutGroup.ActiveLayoutsCount;
            }
            set
            {
                _itemsLayoutGroup.ActiveLayoutsCount = value;
            }
        }

        public int UsedTagLinesNumber
        {
            get
            {
                return _itemsLayoutGroup.UsedLayoutsCount;
            }
        }

        /// <summary>
        /// The input field and voice button are optional; null fields are skipped.
        /// </summary>
        protected virtual void Awake()
        {
            if (_newTagInputField != null)
                _newTagInputField.onEndEdit.AddListener(OnAddedNewTag);

            if (_tagVoiceInputButton != null)
                _tagVoiceInputButton.OnVoiceInputFinished += OnTagVoiceInput;
        }

        /// <summary>
        /// Voice input fills the same text field, whose text is then submitted like a typed tag.
        /// </summary>
        private void OnTagVoiceInput()
        {
            OnAddedNewTag(_newTagInputField.text);
        }

        protected void OnDestroy()
        {
            if (_newTagInputField != null)
                _newTagInputField.onEndEdit.RemoveAllListeners();
        }

        public override void Initialize(ITabController controller)
        {
            base.Initialize(controller);
            if (_newTagInputField != null)
                _newTagInputField.text = string.Empty;
            // After rebuilding, the list scrolls back to its left edge, so a reopened tab starts
            // at its first tags.
            RebuildTags();
            _tagsScrollRect.horizontalNormalizedPosition = 0;
        }

        public void RebuildTags()
        {
            if (Controller == null)
            {
                return;
            }

            // The label shows only when the controller has no tags.
            if (_noTagsLabel != null)
                _noTagsLabel.gameObject.SetActive(Controller.Tags.Count == 0);

            // Pool, map and layout are all reset before recreating items; otherwise stale widgets
            // would stay laid out or _tagItems.Add would hit existing keys.
            _tagItemsPool.ReturnAll();
            _tagItems.Clear();
            _itemsLayoutGroup.ResetLayout();

            foreach (var nodeTag in Controller.Tags.Values)
            {
                CreateTagItem(nodeTag, Controller.IsTagSelected(nodeTag.Name));
            }

            if (OnContentUpdatedEvent != null)
            {
                OnContentUpdatedEvent();
            }
        }

        /// <summary>
        /// Names with no widget are ignored.
        /// </summary>
        public void SetTagSelected(string tagName, bool isSelected)
        {
            TagItem item;

            if (_tagItems.TryGetValue(tagName, out item))
            {
                item.IsSelected = isSelected;
            }
        }

        /// <summary>
        /// The tag name must not already be listed, since _tagItems.Add throws on a duplicate key.
        /// </summary>
        public void OnNewTagAdded(NodeTag nodeTag, bool isSelected)
        {

            CreateTagItem(nodeTag, isSelected);

            if (OnContentUpdatedEvent != null)
            {
                OnContentUpdatedEvent();
            }
        }

        private void CreateTagItem(NodeTag nodeTag, bool isSelected)
        {
            // Pooled widgets may have been used before, so Clear runs ahead of Setup.
            TagItem item = _tagItemsPool.Borrow<TagItem>();
            item.Clear();
            item.Setup(nodeTag, isSelected, Controller.ShowCrossButton, Controller.ShowTagCounter);
            item.OnClickedAction += OnTagItemClicked;
            item.OnCrossButtonClickedAction += OnTagItemCrossButtonClicked;

            _itemsLayoutGroup.AddItem(item.CachedRectTransform);
            _tagItems.Add(nodeTag.Name, item);
        }

        private void OnTagItemCrossButtonClicked(TagItem obj)
        {
            Controller.OnCrossButtonClicked(obj.TagData);
        }

        /// <summary>
        /// The field is emptied after every submission, even when there is no controller.
        /// </summary>
        private void OnAddedNewTag(string newTag)
        {
            if (Controller != null)
            {
                Controller.OnAddNewTag(newTag);
            }

            _newTagInputField.text = string.Empty;
        }

        /// <summary>
        /// The controller receives the new state, !IsSelected, before the widget flips, so both
        /// agree after the click. Example: clicking an unselected item reports true, and the item
        /// then shows as selected.
        /// </summary>
        private void OnTagItemClicked(TagItem item)
        {
            if (Controller != null)
            {
                Controller.OnSelected(item.TagData, !item.IsSelected);
            }

            item.IsSelected = !item.IsSelected;
        }
    }
}
