/*
 * Builds and handles the main mind map popup. The constructor resolves its services from the
 * service locator and creates one radial button per action, each with an icon, a localized name
 * for voice input and a sorting id. It also creates one skybox selection item with three choices.
 * Enabled states, icons and labels are taken from the state at construction time: clipboard
 * contents, undo and redo availability, AR mode, motion tracking and whether multiple roots are
 * unlocked. Each click handler closes the popup, through View.Close or the popups manager, and
 * then acts, often by opening another popup or menu.
 */
using Scripts.ARCoreExtensions;
using Scripts.Cast;
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.MindMap.Resources;
using Scripts.Native;
using Scripts.UI.Components;
using Scripts.UI.Menus;
using Scripts.Utils;
using Scripts.Utils.ARCore;
using Scripts.Utils.Buffer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Scripts.UI.Popups
{
	public class MindMapPopup : IMindMapPopupController
	{
		/// <summary>
		/// These values become each item's SortingId, from 0 for PremiumFeatures up to 13 for
		/// PrivateData, so the order in which buttons are added to the list does not need to match
		/// them.
		/// </summary>
		private enum ButtonSortingId
		{
			PremiumFeatures,
			CreateNewRoot,
			FileMenu,
			MotionTracking,
			Canvas,
			SkyboxSelection,
			Cast,
			Share,
			Find,
			Paste,
			Undo,
			Redo,
			Help,
			PrivateData,
		}

		public PopupView View { get; set; }
		public Popups PopupType
		{
			get { return Popups.MindMapPopup; }
		}
		public string PopupName
		{
			get { return "Mind Map Popup"; }
		}
		public void Terminate()
		{

		}

		public MindMapActionButtonData[] ButtonsData
		{
			get { return _radialButtonsData; }
		}

		public MindMapSelectionItemData[] SelectionsData
		{
			get;
			private set;
		}

		/// <summary>
		/// Localization keys, each looked up once in the constructor for a button's voice name or
		/// the selection text.
		/// </summary>
		private const string ActionNameNewRoot = "mind_map_popup_new_root";
		private const string ActionNameFind = "find_node_menu_find_button";
		private const string ActionNamePaste = "mind_map_popup_paste_root";
		private const string ActionNamePremiumFeatures = "mind_map_popup_premium_features";
		private const string ActionNameVrCanvas = "mind_map_popup_vr_canvas";
		private const string ActionNameArCanvas = "mind_map_popup_ar_canvas";
		private const string ActionNameUndo = "mind_map_popup_undo";
		private const string ActionNameRedo = "mind_map_popup_redo";
		private const string ActionNameMotionTracking = "mind_map_popup_motion_tracking";
		private const string ActionNameCast = "mind_map_popup_cast";
		private const string SelectionTextBackground = "mind_map_popup_background";
		private const string ActionNameFileMenu = "file_menu";
		private const string ActionNameShare = "backup_or_share";
		private const string ActionNameHelp = "help";
		private const string ActionNamePrivateData = "private_data";
		private readonly MindMapActionButtonData[] _radialButtonsData;
		private readonly MindMapCamera _mindMapCamera;
		private readonly MindMapCommander _commander;
		private readonly DataBuffer _dataBuffer;
		private readonly NodesSelector _nodesSelector;
		private readonly PopupsManager _popupsManager;
		private readonly MenusManager _menusManager;
		private readonly PremiumFeaturesManager _premiumFeaturesManager;
		private readonly PermissionsManager _permissionsManager;
		private readonly ARCoreManager _arCoreManager;
		private readonly GoogleCastManager _googleCastManager;
		private readonly EventDispatcher _eventDispatcher;
		private readonly LocalizationManager _localizationManager;
		private readonly MindMapLayoutManager _mindMapLayoutManager;
		private readonly MindMapManager _mindMapManager;
		private readonly ApplicationManager _applicationManager;
		private readonly BackgroundImagesManager _backgroundImagesManager;
		private readonly PopupsFactory _popupsFactory;
		private readonly UserConsentManager _userConsentManager;

		public MindMapPopup()
		{
			_popupsFactory = ServiceLocator.Resolve<PopupsFactory>();
			_backgroundImagesManager = ServiceLocator.Resolve<BackgroundImagesManager>();
			var uiConfig = ServiceLocator.Resolve<UIConfig>();
			_applicationManager = ServiceLocator.Resolve<ApplicationManager>();
			_mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
			_commander = ServiceLocator.Resolve<MindMapCommander>();
			_dataBuffer = ServiceLocator.Resolve<DataBuffer>();
			_nodesSelector = ServiceLocator.Resolve<NodesSelector>();
			_popupsManager = ServiceLocator.Resolve<PopupsManager>();
			_menusManager = ServiceLocator.Resolve<MenusManager>();
			_premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
			_permissionsManager = ServiceLocator.Resolve<PermissionsManager>();
			_arCoreManager = ServiceLocator.Resolve<ARCoreManager>();
			_googleCastManager = ServiceLocator.Resolve<GoogleCastManager>();
			_eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
			_mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
			_mindMapManager = ServiceLocator.Resolve<MindMapManager>();
			_userConsentManager = ServiceLocator.Resolve<UserConsentManager>();
			// The premium indicator shows while MultipleRoots is locked, but the button stays
			// enabled, so a click can offer the premium packs instead.
			var actionButton_createNewRoot =
			new MindMapActionButtonData(uiConfig[IconId.CreateRootNode], OnCreateNewRootNode)
			{
				ActionName = _localizationManager[ActionNameNewRoot],
				ShowIndicator = !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.MultipleRoots),
				SortingId = (int)ButtonSortingId.CreateNewRoot
			};
			var actionButton_find =
					   new MindMapActionButtonData(uiConfig[IconId.Find], OnFind)
					   {
						   ActionName = _localizationManager[ActionNameFind],
						   SortingId = (int)ButtonSortingId.Find
					   };
			// The paste button starts disabled when the data buffer held no data at construction.
			var actionButton_paste =
					  new MindMapActionButtonData(uiConfig[IconId.Paste], OnPaste, _dataBuffer.HasData)
					  {
						  ActionName = _localizationManager[ActionNamePaste],
						  SortingId = (int)ButtonSortingId.Paste
					  };
			var actionButton_premiumFeatures =
					   new MindMapActionButtonData(uiConfig[IconId.PremiumFeatures], OnPremiumFeatures)
					   {
						   ActionName = _localizationManager[ActionNamePremiumFeatures],
						   SortingId = (int)ButtonSortingId.PremiumFeatures
					   };
			// Undo and redo take their enabled state from the commander at construction, so later
			// command changes do not update them.
			var actionButton_undo =
					   new MindMapActionButtonData(uiConfig[IconId.Undo], OnUndo, _commander.CanUndo)
					   {
						   ActionName = _localizationManager[ActionNameUndo],
						   SortingId = (int)ButtonSortingId.Undo
					   };
			var actionButton_redo =
					  new MindMapActionButtonData(uiConfig[IconId.Redo], OnRedo, _commander.CanRedo)
					  {
						  ActionName = _localizationManager[ActionNameRedo],
						  SortingId = (int)ButtonSortingId.Redo
					  };
			var actionButton_cast =
					  new MindMapActionButtonData(uiConfig[IconId.Cast], OnCast)
					  {
						  ActionName = _localizationManager[ActionNameCast],
						  SortingId = (int)ButtonSortingId.Cast
					  };
			var actionButton_fileMenu =
					   new MindMapActionButtonData(uiConfig[IconId.FileMenu], OnFileMenu)
					   {
						   ActionName = _localizationManager[ActionNameFileMenu],
						   SortingId = (int)ButtonSortingId.FileMenu
					   };
			var actionButton_share =
					  new MindMapActionButtonData(uiConfig[IconId.Share2], OnShare)
					  {
						  ActionName = _localizationManager[ActionNameShare],
						  SortingId = (int)ButtonSortingId.Share
					  };
			var actionButton_help =
						 new MindMapActionButtonData(uiConfig[IconId.Help], OnHelp)
						 {
							 ActionName = _localizationManager[ActionNameHelp],
							 SortingId = (int)ButtonSortingId.Help
						 };
			var actionButton_privateData =
					  new MindMapActionButtonData(uiConfig[IconId.PrivateData], OnPrivateData)
					  {
						  ActionName = _localizationManager[ActionNamePrivateData],
						  SortingId = (int)ButtonSortingId.PrivateData
					  };

			var buttons = new List<MindMapActionButtonData>
			{
				actionButton_premiumFeatures,
				actionButton_createNewRoot,
				actionButton_find,
				actionButton_paste,
				actionButton_undo,
				actionButton_redo,
				actionButton_cast,
				actionButton_fileMenu,
				actionButton_share,
				actionButton_help
			};

			// The private-data button is added only when the consent service is initialized and
			// reports an EEA user.
			if (_userConsentManager.IsInitialized && _userConsentManager.IsUserInEea)
			{
				buttons.Add(actionButton_privateData);
			}

			// The label names the target mode: in AR it offers the VR canvas, otherwise the AR
			// canvas.
			var actionButton_cameraModeToggle =
					   new MindMapActionButtonData(uiConfig[IconId.CameraCanvas], OnCameraSwitch)
					   {
						   ActionName = _localizationManager[_mindMapCamera.IsAR ? ActionNameVrCanvas : ActionNameArCanvas],
						   SortingId = (int)ButtonSortingId.Canvas
					   };
			// The icon shows the motion tracking state at the moment the popup is built.
			var actionButton_motionTrackingToggle =
					  new MindMapActionButtonData(uiConfig[_arCoreManager.IsMotionTrackingEnabled ? IconId.MotionTrackingOn : IconId.MotionTrackingOff], OnToggleMotionTracking)
					  {
						  ActionName = _localizationManager[ActionNameMotionTracking],
						  SortingId = (int)ButtonSortingId.MotionTracking
					  };
			buttons.Add(actionButton_cameraModeToggle);
			buttons.Add(actionButton_motionTrackingToggle);

			// The camera and motion-tracking buttons are appended last, but their sorting ids
			// still place them as Canvas and MotionTracking.
			_radialButtonsData = buttons.ToArray();
			var selection_background = new MindMapSelectionItemData
			{
				ButtonsData = new SelectItemButtonData[]
				{
						new SelectItemButtonData
						{
							// Each skybox choice is marked as selected from the camera's matching
							// flag.
							IsSelected = _mindMapCamera.IsCloudySkyboxSelected,
							Icon = uiConfig[IconId.CloudySkybox],
							Callback = OnSelectCloudySkybox,
						},
						new SelectItemButtonData
						{
							IsSelected = _mindMapCamera.IsStarsSkyboxSelected,
							Icon = uiConfig[IconId.StarsSkybox],
							Callback = OnSelectStarsSkybox
						},
					new SelectItemButtonData
					{
						IsSelected = _mindMapCamera.IsCosmicSkyboxSelected,
						Icon = uiConfig[IconId.CosmicSkybox],
						Callback = OnSelectGreenSkybox
					},
				},
				SelectionText = _localizationManager[SelectionTextBackground],
				SortingId = (int)ButtonSortingId.SkyboxSelection
			};
			SelectionsData = new MindMapSelectionItemData[]
			{
				selection_background
			};
		}

		private void OnPrivateData()
		{
			// Asks the manager to close this popup before queuing the consent popup.
			_popupsManager.RequestClose(this);
			var popup = new RequestEEAUserConsentPopup();
			_popupsManager.RequestShowPopup(popup);
		}

		private void OnHelp()
		{
			View.Close();
			Application.OpenURL(_applicationManager.HelpUrl);
		}

		private void OnShare()
		{
			View.Close();
			// Saves first, so that the shared file holds the current edits; with no opened map,
			// the error is logged and no share menu opens.
			_mindMapManager.SaveOpenedMap();
			var data = _mindMapManager.OpenedMapData;
			if (data == null)
			{
				Log.Error("Failed to share mind map, can't find opened mind map");
				return;
			}

			var popup = new ShareMindMapMenu(data.filePath);
			_menusManager.RequestShowMenu(popup);
		}

		private void OnFileMenu()
		{
			// Terminates every popup and menu rather than showing a new one.
			_popupsManager.TerminateAllPopups();
			_menusManager.TerminateAllMenus();
		}

		private void OnCast()
		{
			// There are three outcomes: an active cast offers disconnection, known devices offer a
			// device list, and with no devices the native cast flow starts and reports back
			// through OnStartNativeCastResult. In each case this popup is then asked to close.
			_eventDispatcher.DispatchOnUserAction(UserAction.CastMindMapActivated);
			if (_googleCastManager.IsCasting)
			{
				var castPopup = new CastDisconnectPopup();
				_popupsManager.RequestShowPopup(castPopup);
			}
			else if (_googleCastManager.AvailableDevicesCount > 0)
			{
				CastDevicesPopup castPopup = new CastDevicesPopup();
				_popupsManager.RequestShowPopup(castPopup);
			}
			else
			{
				NativeUtils.StartNativeCast(OnStartNativeCastResult);
			}
			_popupsManager.RequestClose(this);
		}

		private void OnStartNativeCastResult(bool isStarted)
		{
			// Only a failed native start shows the device-not-found popup.
			if (!isStarted)
			{
				var popup = new CastDeviceNotFoundPopup();
				_popupsManager.RequestShowPopup(popup);
			}
		}

		private void OnToggleMotionTracking()
		{
			// Flips the setting and, only when it has just been switched on, focuses the camera on
			// the next root node.
			_arCoreManager.IsMotionTrackingEnabled = !_arCoreManager.IsMotionTrackingEnabled;
			_eventDispatcher.DispatchOnUserAction(UserAction.MotionTrackingToggleUsed);
			if (_arCoreManager.IsMotionTrackingEnabled)
			{
				_mindMapCamera.FocusOnNextRootNode();
			}
			View.Close();
		}

		private void OnSelectGreenSkybox()
		{
			// Each skybox handler reports the same VR canvas user action before setting its camera
			// flag.
			_eventDispatcher.DispatchOnUserAction(UserAction.VRCanvasActivated);
			_mindMapCamera.IsCosmicSkyboxSelected = true;
			View.Close();
		}

		private void OnSelectStarsSkybox()
		{
			_eventDispatcher.DispatchOnUserAction(UserAction.VRCanvasActivated);
			_mindMapCamera.IsStarsSkyboxSelected = true;
			View.Close();
		}

		private void OnSelectCloudySkybox()
		{
			_eventDispatcher.DispatchOnUserAction(UserAction.VRCanvasActivated);
			_mindMapCamera.IsCloudySkyboxSelected = true;
			View.Close();
		}

		private void OnRedo()
		{
			View.Close();
			_commander.Redo();
		}

		private void OnUndo()
		{
			View.Close();
			_commander.Undo();
		}

		private void OnCameraSwitch()
		{
			View.Close();
			_eventDispatcher.DispatchOnUserAction(UserAction.VRCanvasActivated);
			// When IsVR is true and AR permissions still need requesting, the permission popup's
			// result becomes the new IsAR value. In every other case the mode simply flips; for
			// example, in AR the else branch sets IsAR to false.
			if (_mindMapCamera.IsVR && _permissionsManager.ShouldRequestARPermissions)
			{
				var popup = new AllowARPermissionsPopup((result) =>
				{
					_mindMapCamera.IsAR = result;
				});
				_popupsManager.RequestShowPopup(popup);
			}
			else
			{
				_mindMapCamera.IsAR = !_mindMapCamera.IsAR;
			}
		}

		private void OnPremiumFeatures()
		{
			View.Close();
			_popupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup());
		}

		private void OnCreateNewRootNode()
		{
			View.Close();
			// A locked MultipleRoots feature sends the user to the premium packs popup. Otherwise
			// the layout manager derives a position from the camera's world view center, and the
			// create-root popup receives it.
			if (!_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.MultipleRoots))
			{
				_popupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup());
				return;
			}

			Vector3 newRootWorldPosition = _mindMapLayoutManager.GetNewRootPosition(_mindMapCamera.WorldViewCenter);
			CreateRootNodePopup popup = new CreateRootNodePopup(newRootWorldPosition);
			_popupsManager.RequestShowPopup(popup);
		}

		private void OnPaste()
		{
			View.Close();
			// The selection is cleared before pasting, so the selector passed to Paste has no node
			// selected.
			_nodesSelector.UnselectNode();
			_dataBuffer.Paste(_nodesSelector);
		}

		private void OnFind()
		{
			_eventDispatcher.DispatchOnUserAction(UserAction.FindNodesActivated);
			View.Close();
			FindMenu popup = new FindMenu();
			_menusManager.RequestShowMenu(popup);
		}
	}
}
