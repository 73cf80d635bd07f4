/*
 * Runs the lifecycle of the open mind map: opening it from a file or from data, building new maps
 * from a template, saving, autosaving, closing, renaming and deleting. Opening runs as coroutines.
 * The file-path overload reads the file and passes the data to the data overload, which resets the
 * camera, command history, buffer and navigation, lays out the map and waits for pending images.
 * Both report each stage through one shared LoadingProgressInfo. OpenedMapData is the shared
 * state: non-null means a map is open, and autosave keeps saving only while it is set. CloseMap
 * undoes the loading work, optionally saves, and drops the progress object so the next open builds
 * a new loading menu.
 */
using System.Collections;
using Scripts.ARCoreExtensions;
using Scripts.Localization;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.UI;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using Scripts.Utils;
using Scripts.Utils.Buffer;
using UnityEngine;

namespace Scripts.MindMap
{
	public class MindMapManager : MonoBehaviour
	{
		[TooltipAttribute("Interval in seconds at which mind map will be autosaved.")]
		public float mindMapAutosaveInterval = 30f;
		public TextAsset newMapTemplate;

		/// <summary>
		/// Null means no map is open; IsMindMapOpenned, the autosave loop and SaveOpenedMap all
		/// test for this.
		/// </summary>
		[HideInInspector]
		public SaveData OpenedMapData;

		private MindMapLayoutManager _layoutManager;
		private Coroutine _autosaveCoroutine;
		private MindMapCamera _mindMapCamera;
		private MindMapCommander _mindMapCommander;
		private EventDispatcher _eventDispatcher;
		private PopupsManager _popupsManager;
		private DataBuffer _dataBuffer;
		private MindMapNavigationHelper _navigationHelper;
		private MindMapPositionIndicator _mindMapPositionIndicator;
		private ImportImageManager _importImageManager;
		private LoadingProgressInfo _loadingMindMapProgressInfo;
		private MenusManager _menusManager;
		/// <summary>
		/// Kept so CloseMap can stop a load that is still running.
		/// </summary>
		private Coroutine _loadingMindMapCoroutine;
		private NodeLabelScroller _nodeLabelScroller;
		private ApplicationManager _applicationManager;
		private LocalizationManager _localizationManager;
		private MindMapFileManager _mindMapFileManager;
		private NodeStatesManager _nodeStatesManager;
		private MindMapRotationCenterSelector _mindMapRotationCenterSelector;

		public bool IsMindMapOpenned
		{
			get
			{
				return OpenedMapData != null;
			}
		}

		const string OpeningMindMapFileStageDescription = "loading_mind_map_menu_progress_bar_opening_mind_map_file";
		const string CreatingMindMapVisualsStageDescription = "loading_mind_map_menu_progress_bar_creating_mind_map_visuals";
		const string LoadingImagesStageDescription = "loading_mind_map_menu_progress_bar_loading_mind_map_images";
		const string LoadingCompletedStageDescription = "loading_mind_map_menu_loading_completed";

		protected void Awake()
		{
			_mindMapFileManager = ServiceLocator.Resolve<MindMapFileManager>();
			_layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
			_mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
			_mindMapCommander = ServiceLocator.Resolve<MindMapCommander>();
			_eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
			_popupsManager = ServiceLocator.Resolve<PopupsManager>();
			_dataBuffer = ServiceLocator.Resolve<DataBuffer>();
			_navigationHelper = ServiceLocator.Resolve<MindMapNavigationHelper>();
			_mindMapPositionIndicator = ServiceLocator.Resolve<MindMapPositionIndicator>();
			_importImageManager = ServiceLocator.Resolve<ImportImageManager>();
			_menusManager = ServiceLocator.Resolve<MenusManager>();
			_nodeLabelScroller = ServiceLocator.Resolve<NodeLabelScroller>();
			_applicationManager = ServiceLocator.Resolve<ApplicationManager>();
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
			_nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
			_mindMapRotationCenterSelector = ServiceLocator.Resolve<MindMapRotationCenterSelector>();
		}

		protected void Start()
		{
			// Reopens the path recorded by OnApplicationPause, unless NativeUtils reports that the
			// application is opening content.
			if (!string.IsNullOrEmpty(UserSaveDataManager.OpenedMindMapFilePath)
				 && !Native.NativeUtils.IsApplicationOpeningContent)
			{
				OpenMap(UserSaveDataManager.OpenedMindMapFilePath);
			}
		}

		public void OpenMap(string filePath, LoadingProgressInfo progressInfo = null)
		{
			// With no progress object from the caller, a three-stage one (file, visuals, images)
			// is created and a loading menu shown; a caller that passes one keeps its own menu.
			if (progressInfo == null)
			{
				_loadingMindMapProgressInfo = new LoadingProgressInfo(3);

				LoadingMindMapMenu loadingMindMapMenu = new LoadingMindMapMenu(_loadingMindMapProgressInfo);
				_menusManager.RequestShowMenu(loadingMindMapMenu);
			}
			else
			{
				_loadingMindMapProgressInfo = progressInfo;
			}

			_loadingMindMapProgressInfo.StartNewStage(_localizationManager[OpeningMindMapFileStageDescription]);
			_loadingMindMapCoroutine = StartCoroutine(LoadMindMap(filePath));
		}

		private IEnumerator LoadMindMap(string filePath)
		{
			// Yielding one frame lets the loading menu appear before the file is read
			// synchronously.
			yield return null;
			string error;
			// A null or empty error counts as success.
			SaveData saveData = _mindMapFileManager.OpenMapFile(filePath, out error);
			if (string.IsNullOrEmpty(error))
			{
				_loadingMindMapProgressInfo.SetCurrentStageCompleted();
				// The data overload sees _loadingMindMapProgressInfo already set and reuses it, so
				// no second menu is shown.
				OpenMap(saveData);
			}
			else
			{
				MessagePopup popup = new MessagePopup(error);
				_popupsManager.RequestShowPopup(popup);

				OpenedMapData = null;

				_loadingMindMapProgressInfo.SetFailed();
				_loadingMindMapCoroutine = null;
			}
		}

		public void OpenMap(SaveData saveData)
		{
			// When called directly with data, only the visuals and images stages remain, so a
			// two-stage progress object and its menu are created here.
			if (_loadingMindMapProgressInfo == null)
			{
				_loadingMindMapProgressInfo = new LoadingProgressInfo(2);

				LoadingMindMapMenu loadingMindMapMenu = new LoadingMindMapMenu(_loadingMindMapProgressInfo);
				_menusManager.RequestShowMenu(loadingMindMapMenu);
			}
			_loadingMindMapProgressInfo.StartNewStage(_localizationManager[CreatingMindMapVisualsStageDescription]);

			_loadingMindMapCoroutine = StartCoroutine(LoadMindMap(saveData));
		}

		private IEnumerator LoadMindMap(SaveData saveData)
		{
			yield return null;

			OpenedMapData = saveData;
			// Autosave starts once per open session; a load that runs while the loop exists keeps
			// the existing loop instead of starting another.
			if (_autosaveCoroutine == null)
			{
				_autosaveCoroutine = StartCoroutine(MindMapAutosaveCoroutine());
			}
			// The command history, buffer and navigation are cleared before the layout is built,
			// so the new map starts with no undo or navigation entries from a previous map.
			_mindMapCamera.Setup();
			_mindMapCommander.Clear();
			_dataBuffer.Clear();
			_navigationHelper.Clear();

			_layoutManager.LoadMap(OpenedMapData.map);

			_mindMapPositionIndicator.Initialize();
			_nodeLabelScroller.Enable();

			_loadingMindMapProgressInfo.SetCurrentStageCompleted();

			_loadingMindMapProgressInfo.StartNewStage(_localizationManager[LoadingImagesStageDescription]);
			yield return _applicationManager.TryRequestMobileData();
			// The pending count is captured once as the denominator. For example, 8 pending and 2
			// still left gives 1 - 2/8 = 0.75. With none pending the loop is skipped, so there is
			// no division by zero.
			int loadingImages = _importImageManager.PendingForLoadingFromDiskImagesCount;
			while (_importImageManager.PendingForLoadingFromDiskImagesCount > 0)
			{
				_loadingMindMapProgressInfo.UpdateStageProgress(1 - (float)_importImageManager.PendingForLoadingFromDiskImagesCount/ (float)loadingImages);
				yield return null;
			}

			_loadingMindMapProgressInfo.CurrentLoadingStageDescription = _localizationManager[LoadingCompletedStageDescription];
			_loadingMindMapProgressInfo.UpdateStageProgress(1);
			// A half-second realtime wait keeps the completed state on screen and is not affected
			// by Time.timeScale.
			yield return new WaitForSecondsRealtime(0.5f);
			_mindMapCamera.FocusOnNextRootNode();
			_loadingMindMapProgressInfo.SetCurrentStageCompleted();
		}

		public SaveData CreateNewMap(string mapName)
		{
			return CreateNewMap(mapName, newMapTemplate);
		}

		public SaveData CreateNewMap(string mapName, TextAsset mindMapTemplate)
		{
			// A null result means the template could not be built, so an error popup is shown and
			// null is returned.
			SaveData map = _mindMapFileManager.BuildNewMapFromTemplate(mindMapTemplate, mapName);

			if (map == null)
			{
				MessagePopup errorPopup = new MessagePopup(_localizationManager["message_popup_failed_to_create_mind_map"]);
				_popupsManager.RequestShowPopup(errorPopup);
				return null;
			}

			// The text of each template node is used as a localization key and replaced with its
			// lookup result before the map is saved.
			foreach (NodesTreeLeaf<Node> nodeData in map.map.NodesTree)
			{
				nodeData.data.Text = _localizationManager[nodeData.data.Text];
			}

			if (!_mindMapFileManager.SaveNewMap(map))
			{
				MessagePopup errorPopup = new MessagePopup(_localizationManager["message_popup_failed_to_create_mind_map"]);
				_popupsManager.RequestShowPopup(errorPopup);
				return null;
			}

			// The created event is dispatched only after the save succeeds.
			_eventDispatcher.DispatchMindMapCreated();
			return map;
		}

		public void SaveOpenedMap()
		{
			if (OpenedMapData == null)
			{
				return;
			}

			// The node tree is taken from the layout manager before writing, so edits made in the
			// layout are saved.
			OpenedMapData.map.NodesTree = _layoutManager.GetMapData();

			foreach (NodesTreeLeaf<Node> nodeData in OpenedMapData.map.NodesTree)
			{
				// A node whose image has no file path yet gets one from the import manager, looked
				// up by the cropped image id. Nodes that already have a path, or whose imported
				// image has none, are left unchanged.
				if (nodeData.data.ImageData != null
					&& string.IsNullOrEmpty(nodeData.data.ImageData.FilePath))
				{
					string croppedImageId = _importImageManager.CalculateCroppedImageId(nodeData.data.ImageData);
					ImportedImageData imgData = _importImageManager.GetImportedImageData(croppedImageId);

					if (imgData != null && !string.IsNullOrEmpty(imgData.FilePath))
					{
						nodeData.data.ImageData.FilePath = imgData.FilePath;
					}
				}
			}

			_mindMapFileManager.SaveMap(OpenedMapData);
		}

		public void CloseMap(bool saveOpenedMindMap)
		{
			// Stopping a running load first keeps it from writing into the state cleared below.
			if (_loadingMindMapCoroutine != null)
			{
				StopCoroutine(_loadingMindMapCoroutine);
				_loadingMindMapCoroutine = null;
			}
			_dataBuffer.Clear();
			_mindMapCamera.Clear();
			_layoutManager.Clear();
			_nodeLabelScroller.Disable();
			_mindMapRotationCenterSelector.Clear();
			_nodeStatesManager.Clear();

			if (saveOpenedMindMap)
			{
				SaveOpenedMap();
			}
			
			if (OpenedMapData != null)
			{
				// Before the map is forgotten, its unused images are deleted and its node count is
				// dispatched.
				_mindMapFileManager.DeleteUnusedMapImages(OpenedMapData);
				if (OpenedMapData.map != null)
				{
					_eventDispatcher.DispatchMindMapNodesNumber(OpenedMapData.map.NodesTree.ChildrenCount);
				}
			}

			OpenedMapData = null;
			_importImageManager.UnloadAllUnregisteredImages();

			if (_autosaveCoroutine != null)
			{
				StopCoroutine(_autosaveCoroutine);
				_autosaveCoroutine = null;
			}
			_mindMapPositionIndicator.Clear();
			// Dropping the progress object makes the next OpenMap(SaveData) create its own loading
			// menu.
			_loadingMindMapProgressInfo = null;
			System.GC.Collect();
			// Clearing the remembered path stops Start from reopening this map on the next launch.
			UserSaveDataManager.OpenedMindMapFilePath = null;
		}

		private IEnumerator MindMapAutosaveCoroutine()
		{
			// The first save comes one interval after loading starts, which is 30 s with the
			// default. The loop ends on its own once OpenedMapData becomes null.
			yield return new WaitForSecondsRealtime(mindMapAutosaveInterval);
			while (OpenedMapData != null)
			{
				SaveOpenedMap();
				yield return new WaitForSecondsRealtime(mindMapAutosaveInterval);
			}
		}

		private void OnApplicationPause(bool pause)
		{
			// On pause, the path is recorded for Start to reopen and the map is saved; nothing
			// happens on resume.
			if (pause)
			{
				if (OpenedMapData != null)
				{
					UserSaveDataManager.OpenedMindMapFilePath = OpenedMapData.filePath;
				}

				SaveOpenedMap();
			}
		}

		public void DeleteMap(MindMapFileInfo fileInfo)
		{
			// The deleted event is dispatched before the delete call is made.
			_eventDispatcher.DispatchMindMapDeleted();
			_mindMapFileManager.DeleteMindMap(fileInfo.FullPath);
		}
		
		public void RenameMindMap(MindMapFileInfo fileInfo, string newName)
		{
			string error;
			// Renaming reads the file, changes only the map name and writes it back, whether or
			// not that map is the open one.
			SaveData map = _mindMapFileManager.OpenMapFile(fileInfo.FullPath, out error);

			if (string.IsNullOrEmpty(error))
			{
				map.map.Name = newName;
				_mindMapFileManager.SaveMap(map);
			}
			else
			{
				MessagePopup popup = new MessagePopup(error);
				_popupsManager.RequestShowPopup(popup);
			}
		}
	}
}
