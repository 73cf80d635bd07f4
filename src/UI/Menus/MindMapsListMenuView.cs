/*
 * Lists stored mind maps as pooled MindMapItem rows, rebuilt on every Initialize from the
 * controller's FilesInfo. Row and button events are forwarded to the controller with the row's
 * file info. _activeItems holds the rows currently shown, so a delete or rename can update them
 * without a rebuild.
 */
using System.Collections.Generic;
using Scripts.MindMap.Data;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utils;

namespace Scripts.UI.Menus
{
	public class MindMapsListMenuView : MenuView
	{
		[SerializeField] private Button _newMapButton;
		[SerializeField] private Button _importButton;
		[SerializeField] private GameObjectPool _mapItemsPool;

		private IMindMapsListMenuController _controller;
		private readonly List<MindMapItem> _activeItems = new List<MindMapItem>();

		public override IMenuController Controller { get => _controller; set => _controller = value as IMindMapsListMenuController; }

		public override Menus MenuType => Menus.MindMapsList;

		public override void Initialize()
		{
			SetupMaps();
		}

		protected void Awake()
		{
			_newMapButton.onClick.AddListener(OnNewMapClicked);
			_importButton.onClick.AddListener(OnImportClicked);
		}

		protected void OnDestroy()
		{
			if (_newMapButton != null)
			{
				_newMapButton.onClick.RemoveAllListeners();
			}

			if (_importButton != null)
			{
				_importButton.onClick.RemoveAllListeners();
			}
		}

		public void HideMindMapItem(MindMapFileInfo fileInfo)
		{
			// Rows are matched by FullPath rather than by reference. Only the first match is
			// hidden, and an unknown path does nothing.
			var mindMapItem = _activeItems.Find(i => i.MindMapFileInfo.FullPath == fileInfo.FullPath);
			if (mindMapItem != null)
			{
				_activeItems.Remove(mindMapItem);
				mindMapItem.gameObject.SetActive(false);
			}
		}

		private void SetupMaps()
		{
			var fileInfos = _controller.FilesInfo;
			
			// Every row is returned before borrowing, so each open reuses the same pooled objects.
			_mapItemsPool.ReturnAll();
			_activeItems.Clear();
			for (var i = 0; i < fileInfos.Length; i++)
			{
				var mapItem = _mapItemsPool.Borrow<MindMapItem>();
				mapItem.Setup(fileInfos[i]);
				// A pooled row can still carry handlers from an earlier setup. Removing each
				// handler before adding it leaves exactly one subscription, so a click reaches the
				// controller once.
				mapItem.OnSelectedEvent -= OnMapItemSelected;
				mapItem.OnSelectedEvent += OnMapItemSelected;
				mapItem.OnDeleteEvent -= OnDeleteMap;
				mapItem.OnDeleteEvent += OnDeleteMap;
				mapItem.OnShareEvent -= OnMapShare;
				mapItem.OnShareEvent += OnMapShare;
				mapItem.OnEditNameEvent -= OnEditMapName;
				mapItem.OnEditNameEvent += OnEditMapName;
				// Borrowed objects may sit anywhere among their siblings, so setting index i keeps
				// row order equal to the FilesInfo array order.
				mapItem.transform.SetSiblingIndex(i);
				
				_activeItems.Add(mapItem);
			}
		}

		public void RefreshMaps()
		{
			foreach (var activeItem in _activeItems)
			{
				activeItem.Refresh();
			}
		}

		private void OnNewMapClicked()
		{
			_controller.OnNewMindMap();
		}

		private void OnImportClicked()
		{
			_controller.OnImportMindMap();
		}

		private void OnMapItemSelected(MindMapItem item)
		{
			_controller.OnMapItemSelected(item.MindMapFileInfo);
		}

		private void OnMapShare(MindMapItem item)
		{
			_controller.OnMapShare(item.MindMapFileInfo);
		}

		private void OnDeleteMap(MindMapItem item)
		{
			_controller.OnDeleteMap(item.MindMapFileInfo);
		}

		private void OnEditMapName(MindMapItem item)
		{
			_controller.OnEditMapName(item.MindMapFileInfo);
		}
	}
}
