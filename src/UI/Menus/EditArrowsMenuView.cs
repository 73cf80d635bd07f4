/*
 * Shows the arrow-editing tools as a set of buttons, only one of which is selected at a time, and
 * forwards every user action to the IEditArrowsMenuController. Node taps come from the required
 * SelectNodeByTap component on the same object. Initialize() starts with the unidirectional tool,
 * both on screen and in the controller, so the two agree from the first tap. Each tool click moves
 * the selection highlight, shows that tool's tooltip, and then tells the controller. Subscriptions
 * made in Awake are undone in OnDestroy.
 */
using Scripts.MindMap;
using Scripts.MindMap.Layout;
using Scripts.UI.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
    [RequireComponent(typeof(SelectNodeByTap))]
    public class EditArrowsMenuView : MenuView
    {
        [SerializeField]
        private Tooltip _tooltip;
        [SerializeField]
        private SelectArrowToolButton _selectNodeToolButton;
        [SerializeField]
        private SelectArrowToolButton _deleteToolButton;
        [SerializeField]
        private SelectArrowToolButton _bidirectionalArrowToolButton;
        [SerializeField]
        private SelectArrowToolButton _unidirectionalArrowToolButton;
        [SerializeField]
        private Button _removeAllArrowsButton;

        private IEditArrowsMenuController _controller;
        private SelectNodeByTap _selectNodeByTap;

        private SelectArrowToolButton _selectedToolButton;

        public override IMenuController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                // The as-cast means a controller of any other type is stored as null, and later
                // forwarding calls would then fail.
                _controller = value as IEditArrowsMenuController;
            }
        }
        public override Menus MenuType => Menus.EditArrowsMenu;

        public override void Initialize()
        {
            // The unidirectional tool is the default. The controller is switched to match, so the
            // highlighted button and the active tool stay in sync.
            _selectedToolButton = _unidirectionalArrowToolButton;
            _selectedToolButton.IsSelected = true;
            _tooltip.ShowTooltip(_selectedToolButton.Id);
            _controller.OnUnidirectionArrowToolSelected();
        }

        public override void Close()
        {
            base.Close();
            // The selection is cleared on close. Initialize() must run again before any tool
            // click, because SetSelectedButton dereferences _selectedToolButton.
            _selectedToolButton.IsSelected = false;
            _selectedToolButton = null;
        }

        protected void Awake()
        {
            _selectNodeByTap = GetComponent<SelectNodeByTap>();
            _selectNodeByTap.OnNodeSelectedAction += OnNodeSelected;

            _selectNodeToolButton.OnSelectedAction += OnSelectNodeToolClicked;
            _deleteToolButton.OnSelectedAction += OnDeleteToolClicked;
            _bidirectionalArrowToolButton.OnSelectedAction += OnBidirectionalArrowToolClicked;
            _unidirectionalArrowToolButton.OnSelectedAction += OnUnidirectionalArrowToolClicked;
            _removeAllArrowsButton.onClick.AddListener(OnRemoveAllArrowsClicked);
        }

        protected void OnDestroy()
        {
            // Each reference is null-checked because serialized objects may already be destroyed
            // during teardown, and Unity reports destroyed objects as null.
            if (_selectNodeToolButton != null)
            {
                _selectNodeToolButton.OnSelectedAction -= OnSelectNodeToolClicked;
            }

            if (_deleteToolButton != null)
            {
                _deleteToolButton.OnSelectedAction -= OnDeleteToolClicked;
            }

            if (_bidirectionalArrowToolButton != null)
            {
                _bidirectionalArrowToolButton.OnSelectedAction -= OnBidirectionalArrowToolClicked;
            }

            if (_unidirectionalArrowToolButton != null)
            {
                _unidirectionalArrowToolButton.OnSelectedAction -= OnUnidirectionalArrowToolClicked;
            }

            if (_removeAllArrowsButton != null)
            {
                // RemoveAllListeners drops every listener on this button, not only the one added
                // in Awake.
                _removeAllArrowsButton.onClick.RemoveAllListeners();
            }

            if (_selectNodeByTap != null)
            {
                _selectNodeByTap.OnNodeSelectedAction -= OnNodeSelected;
            }
        }

        private void OnRemoveAllArrowsClicked()
        {
            _controller.OnRemoveAllArrows();
        }

        private void OnNodeSelected(NodeCore nodeCore)
        {
            _controller.OnNodeSelected(nodeCore);
        }

        private void OnUnidirectionalArrowToolClicked(SelectArrowToolButton selectButton)
        {
            SetSelectedButton(selectButton);
            _controller.OnUnidirectionArrowToolSelected();
        }

        private void OnBidirectionalArrowToolClicked(SelectArrowToolButton selectButton)
        {
            SetSelectedButton(selectButton);
            _controller.OnBidirectionalArrowToolSelected();
        }

        private void OnDeleteToolClicked(SelectArrowToolButton selectButton)
        {
            SetSelectedButton(selectButton);
            _controller.OnDeleteToolSelected();
        }

        private void OnSelectNodeToolClicked(SelectArrowToolButton selectButton)
        {
            SetSelectedButton(selectButton);
            _controller.OnSelectNodeToolSelected();
        }

        private void SetSelectedButton(SelectArrowToolButton button)
        {
            // The previous button is deselected before the new one is stored, so exactly one
            // button shows as selected. Clicking the already selected button just reselects it and
            // shows its tooltip again.
            _selectedToolButton.IsSelected = false;
            _selectedToolButton = button;
            _selectedToolButton.IsSelected = true;
            _tooltip.ShowTooltip(button.Id);
        }
    }
}
