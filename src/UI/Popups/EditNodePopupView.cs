/*
 * Edit view for a node's text, memo and tags, laid out in two tabs whose switching, tag area
 * height and orientation are driven by an animations component. Initialize sets up the tags tab
 * from the controller before filling the inputs, then adapts the layout to the screen and lets the
 * controller reopen the last tab. Orientation and resolution changes rerun the same layout step,
 * and button clicks and text selection are forwarded to the controller.
 */
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.UI.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class EditNodePopupView : PopupView
    {
        [SerializeField] InputFieldWithCustomKeyboard _nodeTextInputField;
        [SerializeField] InputFieldWithCustomKeyboard _nodeMemoInputField;

        [SerializeField] Button _confirmButton;
        [SerializeField] Button _cancelButton;
        [SerializeField] Button _openNameAndDescriptionTabButton;
        [SerializeField] Button _openTagsTabButton;

        [SerializeField] EditNodePopupViewAnimations _animations;
        [SerializeField] TagsTabView _tagsTabView;

        IEditNodePopupController _controller;

        public override IPopupController Controller
        {
            get => _controller;
            set => _controller = value as IEditNodePopupController;
        }
        public override Popups PopupType => Popups.EditNodePopup;

        public override void Initialize()
        {
            // Must run before AdjustToDeviceOrientation, which may rebuild the tags on this tab
            // view.
            _tagsTabView.Initialize(_controller.TagsTabController);

            _nodeTextInputField.text = _controller.Node.Text ?? string.Empty;
            _nodeMemoInputField.text = _controller.Node.Memo ?? string.Empty;
            
            AdjustToDeviceOrientation(Screen.width, Screen.height);
            _controller.OnInitialized();
        }

        public override void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
        {
            base.OnDeviceOrientationChanged(newOrientation);
            // Reads the current Screen size rather than the orientation value, so the layout
            // follows the actual width and height.
            AdjustToDeviceOrientation(Screen.width, Screen.height);
        }

        public override void OnResolutionChanged(Vector2 newResolution)
        {
            base.OnResolutionChanged(newResolution);
            AdjustToDeviceOrientation(newResolution.x, newResolution.y);
        }

        void AdjustToDeviceOrientation(float screenWidth, float screenHeight)
        {
            // A square screen counts as vertical; e.g. 1080x1920 allows 6 tag lines and 1920x1080
            // allows 3.
            if (screenHeight >= screenWidth)
            {
                // vertical layout
                if (_tagsTabView.MaxTagLinesNumber != 6)
                {
                    _tagsTabView.MaxTagLinesNumber = 6;
                    _tagsTabView.RebuildTags();
                }

                _animations.SetOrientation(false);
            }
            else
            {
                // horizontal layout
                if (_tagsTabView.MaxTagLinesNumber != 3)
                {
                    _tagsTabView.MaxTagLinesNumber = 3;
                    _tagsTabView.RebuildTags();
                }

                _animations.SetOrientation(true);
            }
        }

        public string NodeText { 
            get => _nodeTextInputField.text;
            set => _nodeTextInputField.text = value;
        }

        /// <summary>
        /// Memo is read-only here, while NodeText can also be written, as OnNodeTextEndEdit does.
        /// </summary>
        public string MemoText => _nodeMemoInputField.text;

        protected void Awake()
        {
            _confirmButton.onClick.AddListener(OnConfirmClicked);
            _cancelButton.onClick.AddListener(OnCancelClicked);
            _openNameAndDescriptionTabButton.onClick.AddListener(OpenNameAndDescriptionTab);
            _openTagsTabButton.onClick.AddListener(OpenTagsTab);

            _nodeTextInputField.onValueChanged.AddListener(OnNodeTextValueChanged);
            _nodeTextInputField.onEndEdit.AddListener(OnNodeTextEndEdit);

            _tagsTabView.OnContentUpdatedEvent += OnTagsContentUpdated;
            _nodeTextInputField.onSelect.AddListener(OnTextInputSelected);
        }

        void OnTextInputSelected(string textValue)
        {
            _controller.OnTextInputSelected(textValue);
        }

        void OnNodeTextEndEdit(string newValue)
        {
            // cannot have multiple line texts for nodes
            NodeText = newValue.Replace('\n', ' ').Replace('\r', ' ');
        }

        void OnTagsContentUpdated()
        {
            int fullRowsNumber = _tagsTabView.UsedTagLinesNumber;
            if(_tagsTabView.IsScrollEnabled)
            {
                // Two extra rows are added while scrolling is enabled; e.g. 3 used lines with
                // scrolling set the animator value to 5.
                fullRowsNumber += 2;
            }
            _animations.ShowTagLinesNumber(fullRowsNumber);
        }

        /// <summary>
        /// Public so the controller can reopen the tags tab, and it reports the switch back so the
        /// last tab is remembered.
        /// </summary>
        public void OpenTagsTab()
        {
            _animations.ShowTagsTab();
            _controller.OnTagsTabOpened();
        }
        
        public void OpenNameAndDescriptionTab()
        {
            _animations.ShowNameAndDescriptionTab();
            _controller.OnNameAndDescriptionTabOpened();
        }

        protected void OnDestroy()
        {
            if (_confirmButton != null)
            {
                _confirmButton.onClick.RemoveAllListeners();
            }
            if (_cancelButton != null)
            {
                _cancelButton.onClick.RemoveAllListeners();
            }
            if (_nodeTextInputField != null)
            {
                _nodeTextInputField.onValueChanged.RemoveAllListeners();
            }
        }
        
        void OnConfirmClicked()
        {
            _controller.OnConfirm();
        }

        void OnCancelClicked()
        {
            _controller.OnCancel();
        }

        void OnNodeTextValueChanged(string newValue)
        {
            // Confirm is disabled while the node text is empty, so a node can't be confirmed
            // without text.
            _confirmButton.interactable = !string.IsNullOrEmpty(newValue);
        }
    }
}
