/*
 * Controls the mind map editing menu. It resolves the map manager and camera at construction and
 * forwards the view's calibrate request to the camera, which moves focus to the next root node.
 * Closing the view and terminating the menu both close the map, with the same argument in each
 * case.
 */
using Scripts.ARCoreExtensions;
using Scripts.MindMap;
using Scripts.UI.Menus;
using Scripts.Utils;

namespace Scripts.UI.Menus
{
    public class EditMindMapMenu : IEditMindMapMenuController
    {
        private EditMindMapMenuView _view;

        private readonly MindMapManager _mindMapManager;
        private readonly MindMapCamera _mindMapCamera;

        public EditMindMapMenu()
        {
            _mindMapManager = ServiceLocator.Resolve<MindMapManager>();
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
        }

        public Menus MenuType => Menus.EditMindMap;
        public MenuView View
        {
            get
            {
                return _view;
            }
            set
            {
                // The as-cast stores null when the view is not an EditMindMapMenuView.
                _view = value as EditMindMapMenuView;
            }
        }
        public string MenuName => "Edit Mind Map";

        public void OnCalibrateRotation()
        {
            _mindMapCamera.FocusOnNextRootNode();
        }

        public void OnViewClosed()
        {
            _mindMapManager.CloseMap(true);
        }

        public void Terminate()
        {
            _mindMapManager.CloseMap(true);
        }
    }
}
