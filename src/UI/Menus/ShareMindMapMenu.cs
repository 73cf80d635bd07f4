/*
 * Controller for the share menu. It offers the share manager's settings as options. When one is
 * picked, it reports the user action, shares the file given to the constructor in that option's
 * format, and asks the menus manager to close this menu.
 */
using Scripts.MindMap;
using Scripts.Utils;

namespace Scripts.UI.Menus
{
    public class ShareMindMapMenu : IShareMenuController
    {
        private readonly MindMapShareManager _shareManager;
        private readonly string _shareFile;

        private readonly EventDispatcher _eventDispatcher;
        private readonly MenusManager _menusManager;

        public ShareMindMapMenu(string shareFile)
        {
            _shareFile = shareFile;
            _menusManager = ServiceLocator.Resolve<MenusManager>();
            _shareManager = ServiceLocator.Resolve<MindMapShareManager>();
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
        }

        public Menus MenuType { get { return Menus.Share; } }
        public MenuView View { get; set; }
        public string MenuName { get { return  "Share Mind Map"; } }

        public void OnShare(MindMapShareSettings shareSettings)
        {
            _eventDispatcher.DispatchOnUserAction(UserAction.ShareMindMapActivated);
            _shareManager.ShareMapFile(_shareFile, shareSettings.format);
            // Closing is requested through the menus manager with this controller, not by closing
            // View directly.
            _menusManager.RequestClose(this);
        }

        /// <summary>
        /// Read from the share manager on each access; ShareMenuView.Initialize builds its rows
        /// from it.
        /// </summary>
        public MindMapShareSettings[] ShareOptions { get { return _shareManager.shareSettings; } }

        public void OnViewClosed()
        {
        }

        public void Terminate()
        {
        }
    }
}
