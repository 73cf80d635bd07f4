/*
 * Starts the tutorial whenever its menu opens, or at once if that menu is already current, and
 * terminates a running tutorial when the menu closes. The tutorial is offered only while the saved
 * counter is below one and unchanged since it was read in Awake.
 */
using Scripts.UI.Menus;
using Scripts.Utils;
using UnityEngine;


namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class FirstTimeFlowStarter : MonoBehaviour
    {
        [SerializeField]
        private MenuView _menu;

        private FirstTimeFlowManager _firstTimeFlowManager;

        /// <summary>
        /// Static, so the value read at Awake is shared by every starter instance.
        /// </summary>
        private static int _firstTimeFlowTimesOnStart;

        private MenusManager _menusManager;


        protected void Awake()
        {
            _firstTimeFlowManager = ServiceLocator.Resolve<FirstTimeFlowManager>();

            _firstTimeFlowTimesOnStart = UserSaveDataManager.FirstTimeFlowTimes;

            _menu.OnMenuOpenned += OnTutorialMenuOpenned;
            _menu.OnMenuClosed += OnTutorialMenuClosed;

            _menusManager = ServiceLocator.Resolve<MenusManager>();
            // Covers a menu that is already open when this component wakes, so no open event is
            // waited for.
            if (_menu.Controller != null && _menusManager.CurrentMenu == _menu.Controller)
            {
                TryStartTutorial();
            }            
        }

        protected void OnDestroy()
        {
            if (_menu != null)
            {
                _menu.OnMenuOpenned -= OnTutorialMenuOpenned;
                _menu.OnMenuClosed -= OnTutorialMenuClosed;
            }
        }

        private void OnTutorialMenuClosed(IMenuController menuController)
        {
            if (_firstTimeFlowManager.IsTutorialInProgress)
            {
                _firstTimeFlowManager.Terminate();
            }
        }

        private void OnTutorialMenuOpenned(IMenuController menuController)
        {
            TryStartTutorial();
        }

        private void TryStartTutorial()
        {
            if (ShouldShowFirstTimeFlowPanel)
            {
                _firstTimeFlowManager.Show(UserSaveDataManager.FirstTimeFlowTimes == 1);
            }
            else
            {
                // Keeps the manager object hidden when the tutorial is not offered.
                _firstTimeFlowManager.gameObject.SetActive(false);

            }
        }

        private static bool ShouldShowFirstTimeFlowPanel =>
            _firstTimeFlowTimesOnStart == UserSaveDataManager.FirstTimeFlowTimes && UserSaveDataManager.FirstTimeFlowTimes < 1;
    }
}
