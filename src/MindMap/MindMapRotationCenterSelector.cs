/*
 * Lets the user press a node to make it the rotation center: pressing the current center removes
 * it, and pressing another node moves the center there. After every executed, undone or redone
 * command, the center is looked up again by ID. It then follows that node's current LayoutNode, or
 * is dropped when the node is gone or the indicator cannot attach.
 */
using System;
using Scripts.Input;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
	public class MindMapRotationCenterSelector : PressHandlerBase, IService
	{
		private MindMapCommander _mindMapCommander;
		private MindMapVisualsManager _mindMapVisualsManager;
		private MindMapLayoutManager _layoutManager;

		/// <summary>
		/// Null when no center is selected; Clear resets it without detaching the indicator.
		/// </summary>
		public LayoutNode RotatioCenter { get; private set; }

		protected override void Awake()
		{
			base.Awake();

			_mindMapCommander = ServiceLocator.Resolve<MindMapCommander>();
			_mindMapVisualsManager = ServiceLocator.Resolve<MindMapVisualsManager>();
			_layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
			_mindMapCommander.OnCommandExecutedAction += OnMindMapCommandExecuted;
			_mindMapCommander.OnCommandRedoAction += OnMindMapCommandExecuted;
			_mindMapCommander.OnCommandUndoAction += OnMindMapCommandExecuted;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (_mindMapCommander != null)
			{
				_mindMapCommander.OnCommandExecutedAction -= OnMindMapCommandExecuted;
				_mindMapCommander.OnCommandRedoAction -= OnMindMapCommandExecuted;
				_mindMapCommander.OnCommandUndoAction -= OnMindMapCommandExecuted;
			}
		}

		private void OnMindMapCommandExecuted(MindMapCommand command)
		{
			if (RotatioCenter != null)
			{
				UpdateRotationCenter(RotatioCenter);
			}
		}

		public void Clear()
		{
			RotatioCenter = null;
		}

		public void UpdateRotationCenter(LayoutNode rotationTarget)
		{
			// The lookup goes by ID, so a LayoutNode held from before a command is swapped for the
			// current instance with that ID.
			LayoutNode node = _layoutManager.GetNode(rotationTarget.ID);
			if (node != null
				&& _mindMapVisualsManager.TryAttachMindMapRotationCenterIndicator(node))
			{
				RotatioCenter = node;
			}
			else
			{
				// If the node is missing or the indicator cannot attach, the indicator is detached
				// and the center is cleared.
				RemoveRotationCenter();
			}
		}
		private void RemoveRotationCenter()
		{
			_mindMapVisualsManager.DettachMindMapRotationIndicator();
			RotatioCenter = null;
		}

		protected override bool ProcessGameObjectHit(GameObject obj)
		{
			// Returns false for hits on objects without a NodeCore, leaving the selection
			// unchanged.
			NodeCore core = obj.transform.GetComponent<NodeCore>();
			if (core == null)
			{
				return false;
			}

			// Nodes are compared by ID, not by reference, so pressing the same node after a
			// relayout still toggles it off.
			if (RotatioCenter != null && core.Node.ID == RotatioCenter.ID)
			{
				RemoveRotationCenter();
			}
			else
			{
				UpdateRotationCenter(core.Node);
			}

			return true;
		}

		public override bool HandleUnpress(PressEventData eventData)
		{
			return IsAwaitingToProcess && CanHandlePressEvent(eventData);
		}

		public override int PressHandlingPriority
		{
			get
			{
				return 2;
			}
		}

		public Type ServiceType { get { return GetType(); } }
	}
}
