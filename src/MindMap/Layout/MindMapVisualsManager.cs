/*
 * Coordinates every visual of the mind-map trees. It keeps the per-node visual managers resolved
 * in Awake, the pooled TreeView objects keyed by root node id, and the link and arrow managers.
 * Building a node sets up its core inside its tree, lets each visual manager update that core, and
 * links it to its parent and shown children. Deleting reverses this: visuals, links and arrows go
 * first and the core goes last. Refreshes lay out the trees before updating core visuals, then
 * links and arrows. Clear tears down managers, then trees, cores and the pool.
 */
using System;
using System.Collections.Generic;
using Scripts.MindMap.Data;
using Scripts.UI.Components;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
	public class MindMapVisualsManager : MonoBehaviour
	{
		[SerializeField] private GameObjectPool _pool;
		[SerializeField] private float _newNodeEffectLifeTime;
		[SerializeField] private MindMapRotationCenterIndicator _nodeRotationCenterIndicator;
		[SerializeField] private MindMapRotationCenterIndicator _imageNodeRotationCenterIndicator;

		/// <summary>
		/// Registration order is kept here and is the order in which UpdateVisuals, Delete and
		/// Clear reach the managers.
		/// </summary>
		private readonly List<NodeVisualElementsManager>                        _nodeVisualManagers       = new List<NodeVisualElementsManager>();
		/// <summary>
		/// Groups managers by their VisualElementType, so the generic methods find them by exact
		/// typeof(T). Several managers may share one type.
		/// </summary>
		private readonly Dictionary<Type, List<NodeVisualElementsManager>>      _nodeVisualManagersByVisualType = new Dictionary<Type, List<NodeVisualElementsManager>>();

		/// <summary>
		/// Root node id to TreeView. GetTree returns null for ids not present.
		/// </summary>
		private readonly Dictionary<string, TreeView> _treesById = new Dictionary<string, TreeView>();
		private          NodeCoresManager             _nodeCoresManager;
		private          NodeLinksManager             _linksManager;
		private          ArrowsManager                _unidirectionalArrowsManager;
		private          ArrowsManager                _bidirectionalArrowsManager;
		private          NodeStatesManager            _nodeStatesManager;
		
		protected void Awake()
		{
			this._nodeStatesManager  = ServiceLocator.Resolve<NodeStatesManager>();
			this._nodeCoresManager   = ServiceLocator.Resolve<NodeCoresManager>();

			this.RegisterVisualsManager(ServiceLocator.Resolve<NodesManager>());
			this.RegisterVisualsManager(ServiceLocator.Resolve<LabelsManager>());
			this.RegisterVisualsManager(ServiceLocator.Resolve<ImageLabelsManager>());
			this.RegisterVisualsManager(ServiceLocator.Resolve<NodeImagesManager>());
			this.RegisterVisualsManager(ServiceLocator.Resolve<NodeActionMenuManager>());
			this.RegisterVisualsManager(ServiceLocator.Resolve<ImageActionMenuManager>());
			this.RegisterVisualsManager(ServiceLocator.Resolve<NodeHighlightManager>());
			this.RegisterVisualsManager(ServiceLocator.Resolve<ImageHighlightEffectManager>());

			this._linksManager           = ServiceLocator.Resolve<NodeLinksManager>();
			var sceneComponents          = ServiceLocator.Resolve<SceneComponents>();
			this._unidirectionalArrowsManager    = sceneComponents.UnidirectionalArrowsManager;
			this._bidirectionalArrowsManager     = sceneComponents.BidirectionalArrowsManager;
		}

		/// <summary>
		/// A manager is added both to the ordered list and to the list of its element type. That
		/// list is created on first use of the type.
		/// </summary>
		private void RegisterVisualsManager(NodeVisualElementsManager manager)
		{
			this._nodeVisualManagers.Add(manager);
			if (!this._nodeVisualManagersByVisualType.TryGetValue(manager.VisualElementType, out var list))
			{
				list = new List<NodeVisualElementsManager>();
				this._nodeVisualManagersByVisualType[manager.VisualElementType] = list;
			}
			
			list.Add(manager);
		}

		/// <summary>
		/// Matches typeof(T) exactly against the registered types, so base or derived types do not
		/// match. An unknown type only logs a warning.
		/// </summary>
		public void HideAllElements <T>()
		{
			if (!this._nodeVisualManagersByVisualType.TryGetValue(typeof(T), out var managers))
			{
				Log.Warning("Failed to find node visual manager for type: " + typeof(T).Name);
				return;
			}
			
			foreach (var manager in managers)
				manager.HideAll();
		}
		
		public void ShowAllElements <T>()
		{
			if (!this._nodeVisualManagersByVisualType.TryGetValue(typeof(T), out var managers))
			{
				Log.Warning("Failed to find node visual manager for type: " + typeof(T).Name);
				return;
			}

			foreach (var manager in managers)
				manager.ShowAll();
		}
		
		/// <summary>
		/// The first manager holding an element for nodeId wins, and the element is cast to T, the
		/// type it was found under. When nothing is found, element stays default and a warning is
		/// logged.
		/// </summary>
		public bool TryGetNodeVisualElement <T>(string nodeId, out T element) where T : NodeVisualElement
		{
			element = default;
			if (!this._nodeVisualManagersByVisualType.TryGetValue(typeof(T), out var managers))
			{
				Log.Warning("Failed to find node visual manager for type: " + typeof(T).Name + " for node with id: " + nodeId);
				return false;
			}

			foreach (var manager in managers)
			{
				if (manager.TryGetElement(nodeId, out var possibleElement))
				{
					element = (T)possibleElement;
					return true;
				}
			}
			
			Log.Warning("Failed to find visual element of type: " + typeof(T).Name + " for node with id: " + nodeId);

			return false;
		}

		public TreeView GetTree(string rootNodeId)
		{
			this._treesById.TryGetValue(rootNodeId, out var tree);
			return tree;
		}

		/// <summary>
		/// The borrowed TreeView is set up from the root and stored under its id, replacing any
		/// previous entry with that id.
		/// </summary>
		public TreeView CreateTree(LayoutNode rootNode)
		{
			var tree = this._pool.Borrow<TreeView>();
			tree.Setup(rootNode);
			this._treesById[rootNode.ID] = tree;

			return tree;
		}

		/// <summary>
		/// Trees are cleared while still indexed, then cores, then the index. ReturnAll then hands
		/// every borrowed object back to the pool.
		/// </summary>
		private void ClearTrees()
		{
			foreach (var tree in this._treesById.Values)
				tree.Clear();
			
			this._nodeCoresManager.Clear();

			this._treesById.Clear();
			this._pool.ReturnAll();
		}

		/// <summary>
		/// Unknown ids are ignored. The tree is cleared and deactivated and its id forgotten, but
		/// it is not returned to the pool here.
		/// </summary>
		public void DeleteTree(string rootNodeId)
		{
			if (!this._treesById.TryGetValue(rootNodeId, out var tree)) 
				return;
			
			tree.Clear();
			tree.gameObject.SetActive(false);
			this._treesById.Remove(rootNodeId);
		}

		public bool IsExist(string rootNodeId)
		{
			return this._treesById.ContainsKey(rootNodeId);
		}

		public NodeCore GetNodeCore (string nodeId)
		{
			return this._nodeCoresManager.GetCore(nodeId);
		}
		
		/// <summary>
		/// If the two cores are parent and child, the tree link between them is deleted first,
		/// passing parent id then child id. For example, if fromCore.Parent is toCore,
		/// DeleteLink(toCore id, fromCore id) runs.
		/// </summary>
		public void SetupUnidirectionalArrow(NodeCore fromCore, NodeCore toCore)
		{
			if (fromCore.Parent == toCore)
				this.DeleteLink(toCore.Node.ID, fromCore.Node.ID);
			else if(toCore.Parent == fromCore)
				this.DeleteLink(fromCore.Node.ID, toCore.Node.ID);
			
			this._unidirectionalArrowsManager.SetupArrow(fromCore, toCore);
		}
		
		/// <summary>
		/// Same link removal as SetupUnidirectionalArrow, but the arrow goes to the bidirectional
		/// manager.
		/// </summary>
		public void SetupBidirectionalArrow(NodeCore fromCore, NodeCore toCore)
		{
			if (fromCore.Parent == toCore)
				this.DeleteLink(toCore.Node.ID, fromCore.Node.ID);
			else if(toCore.Parent == fromCore)
				this.DeleteLink(fromCore.Node.ID, toCore.Node.ID);
			
			this._bidirectionalArrowsManager.SetupArrow(fromCore, toCore);
		}

		public void UpdateLink(LayoutNode from, LayoutNode to)
		{
			var fromCore = this.GetNodeCore(from.ID);
			var toCore   = this.GetNodeCore(to.ID);
			this._linksManager.UpdateLink(fromCore, toCore);
		} 
		
		/// <summary>
		/// Trees are laid out first so that each visual manager, then links and arrows, read the
		/// new positions.
		/// </summary>
		public void UpdateLayout()
		{
			foreach (var tree in this._treesById.Values)
				 tree.UpdateLayout();
			
			foreach (var core in this._nodeCoresManager.ActiveCores)
				foreach (var m in this._nodeVisualManagers)
				  m.UpdateVisuals(core);
				  
			this._linksManager.UpdateAll();
			this._unidirectionalArrowsManager.UpdateArrows();
			this._bidirectionalArrowsManager.UpdateArrows();
		}

		/// <summary>
		/// Repeats the tree layout pass, but only sends position events to the visual managers. It
		/// does not rebuild visuals, links or arrows.
		/// </summary>
		public void OnMindMapRotated()
		{
			foreach (var tree in this._treesById.Values)
				 tree.UpdateLayout();
			
			foreach (var core in this._nodeCoresManager.ActiveCores)
				foreach (var m in this._nodeVisualManagers)
				  m.SendOnPositionUpdatedEvent(core);
		}
		
		/// <summary>
		/// Visual managers, links and arrows are cleared before ClearTrees, which also clears the
		/// node cores they refer to.
		/// </summary>
		public void Clear()
		{
			foreach (var m in this._nodeVisualManagers)
			  m.Clear();
			
			this._linksManager.Clear();
			this._unidirectionalArrowsManager.Clear();
			this._bidirectionalArrowsManager.Clear();
			this.ClearTrees();
		}

		public void DeleteLink(string fromId, string toId)
		{
			this._linksManager.DeleteLink(fromId, toId);
		}

		/// <summary>
		/// IsBidirectional selects the manager, and the arrow is removed by its source and
		/// destination.
		/// </summary>
		public void DeleteArrow(ArrowLink arrowLink)
		{
			var manager = arrowLink.IsBidirectional ? this._bidirectionalArrowsManager : this._unidirectionalArrowsManager;
			manager.DeleteArrow(arrowLink.Source, arrowLink.Destination);
		}
		
		public void DeleteArrow(ArrowTarget arrowTarget)
		{
			var manager = arrowTarget.IsBidirectional ? this._bidirectionalArrowsManager : this._unidirectionalArrowsManager;
			manager.DeleteArrow(arrowTarget.Source, arrowTarget.Destination);
		}

		/// <summary>
		/// Only cores are deleted, parent first and then each child depth-first. Visuals and links
		/// are left to other calls.
		/// </summary>
		public void DeleteNodesRecursively(LayoutNode node)
		{
			this._nodeCoresManager.DeleteNodeById(node.ID);

			foreach (var child in node.Children)
				this.DeleteNodesRecursively(child);
		}
		
		/// <summary>
		/// This handles one node without recursing. It removes its visuals, the link from its
		/// parent, the links to each child and the arrows in both directions, and deletes its core
		/// last.
		/// </summary>
		public void DeleteVisuals(LayoutNode node)
		{
			foreach (var m in this._nodeVisualManagers)
				m.Delete(node.ID);

			if (!node.IsRoot)
				this.DeleteLink(node.Parent.ID, node.ID);

			foreach (var child in node.Children)
				this.DeleteLink(node.ID, child.ID);
			
			foreach (var arrowLink in node.ArrowLinks)
				this.DeleteArrow(arrowLink);
			
			foreach (var arrowTarget in node.ArrowTargets)
				this.DeleteArrow(arrowTarget);
				
			this._nodeCoresManager.DeleteNodeById(node.ID);
		}
		
		/// <summary>
		/// A tree is created only for a root that has none yet. For a non-root whose tree is
		/// missing, null is passed to SetupCore.
		/// </summary>
		public void CreateLayoutVisuals(LayoutNode node)
		{
			var tree = this.GetTree(node.RootNodeId);
			if(tree == null && node.IsRoot)
				tree = this.CreateTree(node);
			
			var core = this._nodeCoresManager.SetupCore(node, tree);
		  
		  // Only this node's core gets UpdateVisuals. The child cores set up below get cores and
		  // links but no visual update here.
		  foreach (var m in this._nodeVisualManagers)
			  m.UpdateVisuals(core);

			if (!node.IsRoot)
				this._linksManager.AddLink(core.Parent, core);
			
			// A folded node keeps its children hidden unless it is in the IngoreFolding state. For
			// example, a folded node in that state still gets child cores and links.
			if (node.IsFolded && !this._nodeStatesManager.IsInState(node.ID, LayoutNodeStateType.IngoreFolding))
				return;

			foreach (var child in node.Children)
			{
				var childCore = this._nodeCoresManager.SetupCore(child, tree);
				this._linksManager.AddLink(core, childCore);
			}
		}

		/// <summary>
		/// Arrows already present in the chosen manager are skipped, so calling this for both
		/// endpoints does not add one twice. An arrow is created only when both endpoint cores
		/// exist.
		/// </summary>
		public void CreateArrowsLayoutVisuals(LayoutNode node)
		{
			foreach (var arrowLink in node.ArrowLinks)
			{
				var manager = arrowLink.IsBidirectional ? this._bidirectionalArrowsManager : this._unidirectionalArrowsManager;
				
				if (manager.IsExist(arrowLink.Source, arrowLink.Destination)) 
					continue;
				
				var fromCore  = this.GetNodeCore(arrowLink.Source);
				var toCore    = this.GetNodeCore(arrowLink.Destination);

				if(fromCore != null && toCore != null)
					manager.SetupArrow(fromCore, toCore);
			}
			
			foreach (var arrowTarget in node.ArrowTargets)
			{
				var manager = arrowTarget.IsBidirectional ? this._bidirectionalArrowsManager : this._unidirectionalArrowsManager;
				
				if (manager.IsExist(arrowTarget.Source, arrowTarget.Destination)) 
					continue;
				
				var fromCore  = this.GetNodeCore(arrowTarget.Source);
				var toCore    = this.GetNodeCore(arrowTarget.Destination);

				if(fromCore != null && toCore != null)
					manager.SetupArrow(fromCore, toCore);
			}
		}

		/// <summary>
		/// Does nothing for a node that has no core.
		/// </summary>
		public void UpdateNodePosition(LayoutNode node)
		{
			var core = this._nodeCoresManager.GetCore(node.ID);
			if (core == null)
				return;
				
			core.UpdatePosition();
		}
		
		/// <summary>
		/// Refreshes every visual of the node's core and, for non-root nodes, the link coming from
		/// its parent. Nodes without a core are skipped.
		/// </summary>
		public void UpdateNodeGrpahics(LayoutNode node)
		{
			var core = this._nodeCoresManager.GetCore(node.ID);
			if (core == null)
				return;

			foreach (var m in this._nodeVisualManagers)
				m.UpdateVisuals(core);

			if (!node.IsRoot)
			{
				var parentCore = this.GetNodeCore(node.Parent.ID);			
				this._linksManager.UpdateLink(parentCore, core);
			}
		}

		public void AddLink(LayoutNode from, LayoutNode to)
		{
			var fromCore = this.GetNodeCore(from.ID);
			var toCore   = this.GetNodeCore(to.ID);
			
			this._linksManager.AddLink(fromCore, toCore);
		}
		
		/// <summary>
		/// Each node visited by ForEach gets the same end time. For example, Time.time 12 with a
		/// lifetime of 3 gives every node in the subtree the New state until 15.
		/// </summary>
		public void ApplyNewNodeEffectRecursively(LayoutNode node)
		{
			var endTime = Time.time + this._newNodeEffectLifeTime;
			node.ForEach(n=>this._nodeStatesManager.SetState(n.ID, LayoutNodeStateType.New, endTime));
		}

		/// <summary>
		/// Image nodes use the image indicator and all others use the plain one, and the indicator
		/// not chosen is deactivated. Returns false when the node has no core.
		/// </summary>
		public bool TryAttachMindMapRotationCenterIndicator(LayoutNode node)
		{
			var core = this.GetNodeCore(node.ID);
			if (core == null)
				return false;

			if (node.ImageData != null)
			{
				this._imageNodeRotationCenterIndicator.Setup(core);
				this._nodeRotationCenterIndicator.gameObject.SetActive(false);
			}
			else 
			{
				this._nodeRotationCenterIndicator.Setup(core);
				this._imageNodeRotationCenterIndicator.gameObject.SetActive(false);
			}

			return true;
		}

		public void DettachMindMapRotationIndicator()
		{
			this._imageNodeRotationCenterIndicator.gameObject.SetActive(false);
			this._nodeRotationCenterIndicator.gameObject.SetActive(false);
		}
	}
}
