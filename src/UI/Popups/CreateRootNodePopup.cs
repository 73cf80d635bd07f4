/*
 * Node editing popup that builds a new root node at a given world position, named with a localized
 * default text. On confirm it creates the node through a command and moves the camera to it.
 */
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
	public class CreateRootNodePopup : EditNodePopup
	{
		private readonly LocalizationManager       _localizationManager;
		private readonly MindMapLayoutManager      _mindMapLayoutManager;
		private readonly MindMapCameraAnimations _mindMapCameraAnimations;

		private bool isInputCleared;

		public CreateRootNodePopup(Vector3 worldPosition)
		{
			_mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
			_mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();

			Node = _mindMapLayoutManager.CreateNewRootLayoutNode();
			Node.LocalLayoutPosition = worldPosition;
			Node.Text = _localizationManager["default_node_name"];

			Init();
		}

		public override string PopupName => "Create Root Node";

		public override void OnTextInputSelected(string text)
		{
			base.OnTextInputSelected(text);

			// The first time the text field is selected, the default name is wiped so the user
			// types into an empty field. The flag stops later selections from erasing what the
			// user typed.
			if (!isInputCleared)
			{
				EditNodeView.NodeText = string.Empty;
				isInputCleared = true;
			}
		}

		public override void OnConfirm()
		{
			Node.Text = EditNodeView.NodeText;
			Node.Memo = EditNodeView.MemoText;

			EditNodeView.Close();

			AssignNodeTagsTab tagsTab = TagsTabController as AssignNodeTagsTab;
			var tags = tagsTab.ActiveTags;

			Node.Tags = tags;

			// Text, memo and tags are copied onto the node before the command is built, so the
			// created root already carries them.
			CreateRootNodeCommand command = new CreateRootNodeCommand(Node as RootLayoutNode);
			Commander.Execute(command);
			_mindMapCameraAnimations.FocusOnNode(Node.LocalLayoutPosition);
		}
	}
}
