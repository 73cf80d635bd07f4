/*
 * Controller of the mind map list. The view reads FilesInfo and forwards row and button actions
 * here, and these open popups, other menus or MindMapManager operations. Before opening a map,
 * existing or newly created, AR permissions are requested when PermissionsManager asks for it.
 * Delete and rename update the view in place instead of rebuilding it.
 */
using System;
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.UI.Popups;
using Scripts.Utils;

namespace Scripts.UI.Menus
{
	public class MindMapsListMenu : IMindMapsListMenuController
	{
		private MindMapsListMenuView _view;

		private readonly PopupsManager _popupsManager;
		private readonly MindMapManager _mindMapManager;
		private readonly MenusManager _menusManager;
		private DropDownPopup _optionsPopup;
		private readonly PermissionsManager _permissionsManager;
		private readonly LocalizationManager _localizationManager;
		private readonly MindMapFileManager _mindMapFileManager;

		public MindMapsListMenu()
		{
			_mindMapFileManager = ServiceLocator.Resolve<MindMapFileManager>();
			_popupsManager = ServiceLocator.Resolve<PopupsManager>();
			_mindMapManager = ServiceLocator.Resolve<MindMapManager>();
			_menusManager = ServiceLocator.Resolve<MenusManager>();
			_permissionsManager = ServiceLocator.Resolve<PermissionsManager>();
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
		}

		public Menus MenuType => Menus.MindMapsList;

		public MenuView View
		{
			get => _view;
			set => _view = value as MindMapsListMenuView;
		}

		public string MenuName => "Mind Maps List";

		public void OnViewClosed()
		{
		}

		public void Terminate()
		{
		}

		/// <summary>
		/// The stored files are queried on every access, and the view reads this each time it
		/// initializes.
		/// </summary>
		public MindMapFileInfo[] FilesInfo => _mindMapFileManager.GetStoredMindMapFiles();

		public void OnNewMindMap()
		{
			var popup = new InputNewMindMapNamePopup(_localizationManager["default_mind_map_name"], OnNewMindmapNameEntered);
			_popupsManager.RequestShowPopup(popup);
		}

		public void OnImportMindMap()
		{
			var importMenu = new ImportMenu();
			_menusManager.RequestShowMenu(importMenu);
		}

		public void OnMapItemSelected(MindMapFileInfo fileInfo)
		{
			if (_permissionsManager.ShouldRequestARPermissions)
			{
				// The permission result is ignored, so the map opens whether or not access was
				// granted.
				_permissionsManager.RequestARPermissions(result => { OpenMap(fileInfo); });
			}
			else
			{
				OpenMap(fileInfo);
			}
		}

		private void OpenMap(MindMapFileInfo fileInfo)
		{
			_mindMapManager.OpenMap(fileInfo.FullPath);
		}

		public void OnMapShare(MindMapFileInfo fileInfo)
		{
			var shareMenu = new ShareMindMapMenu(fileInfo.FullPath);
			_menusManager.RequestShowMenu(shareMenu);
		}

		public void OnDeleteMap(MindMapFileInfo fileInfo)
		{
			// The decline action is null, so answering no does nothing.
			var popup = new YesNoPopup(() => OnDeleteMapConfirmed(fileInfo), null, message: _localizationManager.GetFormattedString("delete_mind_map_confirm_message", fileInfo.Name));
			_popupsManager.RequestShowPopup(popup);
		}

		public void OnDeleteMapConfirmed(MindMapFileInfo fileInfo)
		{
			_mindMapManager.DeleteMap(fileInfo);
			// Only this row is hidden; the list is not rebuilt.
			_view.HideMindMapItem(fileInfo);
		}

		public void OnEditMapName(MindMapFileInfo fileInfo)
		{
			var newNameEntered = new Action<string>(s =>
			{
				_mindMapManager.RenameMindMap(fileInfo, s);
				// fileInfo is the same object the row holds, so RefreshMaps shows the new name
				// without reloading the file list.
				fileInfo.Name = s;
				_view.RefreshMaps();
			});
			var popup = new ChangeMindMapNamePopup(fileInfo.Name, newNameEntered);
			_popupsManager.RequestShowPopup(popup);
		}

		private void OnNewMindmapNameEntered(string mindMapName)
		{
			var saveData = _mindMapManager.CreateNewMap(mindMapName);
			// A null result means no map was created, so no permission prompt is shown and nothing
			// is opened.
			if (saveData == null)
			{
				return;
			}

			if (_permissionsManager.ShouldRequestARPermissions)
			{
				_permissionsManager.RequestARPermissions(result => { OpenSaveData(saveData); });
			}
			else
			{
				OpenSaveData(saveData);
			}
		}

		private void OpenSaveData(SaveData saveData)
		{
			_mindMapManager.OpenMap(saveData);
		}
	}
}
