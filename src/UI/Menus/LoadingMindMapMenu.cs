/*
 * Controller for the mind map loading screen. When loading completes it shows the edit menu and
 * closes itself, and on failure it only closes itself. Closing or terminating before completion
 * makes MindMapManager close the partly loaded map.
 */
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.Utils;
using JetBrains.Annotations;

namespace Scripts.UI.Menus
{
	/// <summary>
	/// Controller for loading mind map menu.
	/// </summary>
	public class LoadingMindMapMenu : LoadingMenuBase
	{
		private readonly MindMapManager _mindMapManager;
		
		public override Menus MenuType => Menus.LoadingMindMap;
		
		public override string MenuName => "Loading Mind Map";
		
		protected override string HintText => LocalizationManager["loading_mind_map_menu_loading_hint"];

		public LoadingMindMapMenu([NotNull] LoadingProgressInfo loadingProgressInfo) : base(loadingProgressInfo)
		{
			_mindMapManager = ServiceLocator.Resolve<MindMapManager>();
		}

		public override void OnViewClosed()
		{
			base.OnViewClosed();
			// MenuView.Close calls this while the view is still bound, so the screen can switch to
			// the failed hint and show an unloading message at zero progress while the map is
			// closed.
			if (!LoadingProgressInfo.IsLoadingCompleted)
			{
				MenuView.HintText = LocalizationManager["loading_mind_map_menu_loading_failed_hint"];
				MenuView.Progress = 0;
				MenuView.ProgressBarText = LocalizationManager["loading_mind_map_menu_progress_bar_unloading_resources"];
				_mindMapManager.CloseMap(false);
			}
		}

		public override void Terminate()
		{
			base.Terminate();
			if (!LoadingProgressInfo.IsLoadingCompleted)
			{
				_mindMapManager.CloseMap(false);
			}
		}

		protected override void ProcessNewProgressValue()
		{
			// The edit menu is shown first, which hides this menu and pushes it onto the manager's
			// stack with no view. RequestClose then finds View null and only removes it from the
			// stack, so back navigation never returns to the loading screen.
			if (LoadingProgressInfo.IsLoadingCompleted)
			{
				var menusManager = ServiceLocator.Resolve<MenusManager>();
				var editMindMapMenu = new EditMindMapMenu();
				menusManager.RequestShowMenu(editMindMapMenu);
				menusManager.RequestClose(this);
			}
			else if (LoadingProgressInfo.IsFailed)
			{
				var menusManager = ServiceLocator.Resolve<MenusManager>();
				menusManager.RequestClose(this);
			}
		}
	}
}
