/*
 * Tag-list view with a confirm button. Initialize sets the button's interactable state from the
 * controller, the controller can update it later through CanConfirm, and clicks go to OnConfirm.
 * Only a FilterByTagsTabController is kept; any other controller leaves _controller null, and
 * confirm clicks then do nothing.
 */
using Scripts.UI.Menus;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Tabs
{
    public class FilterByTagsTabView : TagsTabView
    {
        [SerializeField]
        private Button _confirmButton = default;

        private FilterByTagsTabController _controller;

        public bool CanConfirm { set => _confirmButton.interactable = value; }

        public override TagsTabController Controller
        {
            get
            {
                return _controller;
            }
            protected set
            {
                _controller = value as FilterByTagsTabController;
            }
        }

        /// <summary>
        /// base.Awake wires the input field and voice button before the confirm listener is added.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _confirmButton.onClick.AddListener(OnConfirmClicked);
        }
        
        public override void Initialize(ITabController controller)
        {
            base.Initialize(controller);
            _confirmButton.interactable = _controller.CanConfirm;
        }

        private void OnConfirmClicked()
        {
            if (_controller != null)
            {
                _controller.OnConfirm();
            }
        }
    }
}
