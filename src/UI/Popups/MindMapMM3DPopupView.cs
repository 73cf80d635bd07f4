/*
 * Extends the mind map popup view with a background-selection item and a toggleable backgrounds
 * panel, both driven by an IMindMapMM3DPopupController. Setting Controller hands the value to the
 * base view as well as keeping a typed reference. Initialize binds the panel to the controller's
 * panel controller and hides it. When the base view fills its ordered item map, this view sets up
 * the background item and inserts it under the controller's sorting id. Close notifies the
 * controller and the panel before the base close.
 */
using Scripts.MindMap.Resources;
using UnityEngine;
using System.Collections.Generic;
using Scripts.UI.Components;

namespace Scripts.UI.Popups
{
	public class MindMapMM3DPopupView : MindMapPopupView
	{
		[Header("Mind Mapping 3D View")]
		[SerializeField] private MindMapBackgroundSelectionItem _backgroundSelection;
		[SerializeField] private SelectMindMapBackgroundPanelView _backgroundsPanel;

		[Header("Resolution adjusting transforms")]
		public RectTransform BackgroundSelectionPanelRectTransform;

		private IMindMapMM3DPopupController _controller;

		public override IPopupController Controller
		{
			get
			{
				return _controller;
			}
			set
			{
				base.Controller = value;
				_controller = value as IMindMapMM3DPopupController;
			}
		}

		public override void Close()
		{
			_controller.OnBeforeViewClosed();
			_backgroundsPanel.OnBeforeViewClosed();
			base.Close();
		}

		public override void Initialize()
		{
			base.Initialize();
			_backgroundsPanel.Init(_controller.MindMapBackgroundPanelController);
			_backgroundsPanel.gameObject.SetActive(false);
		}

		protected override void PopulateItems(SortedDictionary<int, Transform> transformByOrder)
		{
			base.PopulateItems(transformByOrder);
			SetupBackgroundSelectionItem();
			// SortedDictionary.Add throws if another item already uses this sorting id, so the
			// background item's id must be unique among the popup items.
			transformByOrder.Add(_controller.BackgroundSelectionItemData.SortingId, _backgroundSelection.CachedTransform);
		}

		public void SetupBackgroundSelectionItem()
		{
			var data = _controller.BackgroundSelectionItemData;
			_backgroundSelection.Setup(data.SelectionText, data.ButtonsData);
			_backgroundSelection.ShowPremiumIndicator = data.ShouldShowPremiumIndicator;
		}

		public void UpdateSelectedBackgroundItem()
		{
			_backgroundSelection.UpdatedSelectionIndicators();
		}

		public void ToggleSelectBackgroundPanel()
		{
			_backgroundsPanel.gameObject.SetActive(!_backgroundsPanel.gameObject.activeSelf);
		}

		private void Awake()
		{
			// The subscription is made in Awake, which can precede assignment of a controller, so
			// the handler checks for a missing one.
			_backgroundSelection.OnAddCustomBackgroundEvent += OnAddCustomBackgroundClicked;
		}

		private void OnAddCustomBackgroundClicked()
		{
			if (_controller != null)
			{
				_controller.BackgroundSelectionItemData.CustomBackgroundButtonData.Callback();
			}
		}
	}
}
