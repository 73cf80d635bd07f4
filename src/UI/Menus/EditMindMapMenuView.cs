/*
 * Provides the view for the mind map editing menu. Its only button forwards calibrate taps to the
 * IEditMindMapMenuController set through Controller. The button listener is added in Awake and
 * removed in OnDestroy, and Initialize() has nothing to prepare.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Scripts.UI.Menus
{
    public class EditMindMapMenuView : MenuView
    {
        [SerializeField]
        private Button _calibrateRotationButton;

        private IEditMindMapMenuController _controller;

        public override IMenuController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                // A controller of another type is stored as null, and a calibrate tap would then
                // fail.
                _controller = value as IEditMindMapMenuController;
            }
        }
        public override Menus MenuType => Menus.EditMindMap;

        public override void Initialize()
        {
        }

        protected void Awake()
        {
            _calibrateRotationButton.onClick.AddListener(OnCalibrateRotation);
        }

        protected void OnDestroy()
        {
            if (_calibrateRotationButton != null)
            {
                _calibrateRotationButton.onClick.RemoveAllListeners();
            }
        }

        private void OnCalibrateRotation()
        {
            _controller.OnCalibrateRotation();
        }
    }
}
