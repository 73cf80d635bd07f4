/*
 * Keeps the layout model of a mind map made of several separate trees, each headed by a root node,
 * and passes every structural change on to a visuals service. Saved map data enters through
 * LoadMap, which turns each saved root into a layout tree, registers every node by ID, runs layout
 * and then creates visuals. GetMapData walks the layout trees back into saved form. Edits such as
 * adding, pasting, deleting, folding, coloring and linking nodes follow one order: change the node
 * model, keep the ID registry and tags in step through OnNodeAdded and OnNodeDeleted, recompute
 * layout, then delete and recreate visuals. Links and arrows are stored on both ends, and the
 * unlink and reapply helpers keep both sides matched by node ID or arrow ID.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

using UnityEngine;

using Scripts.MindMap.Data;
using Scripts.Utils;
using Scripts.MindMap.Layout;
using Scripts.ARCoreExtensions;

namespace Scripts.MindMap.Layout
{
    /// <summary>
    /// Most methods reach related nodes (parents, link ends, arrow ends) through GetNode, so they
    /// only find nodes that were registered through OnNodeAdded.
    /// </summary>
    public class MindMapLayoutManager : MonoBehaviour
    {

        /// <summary>
        /// Supplies node positions, branch directions and branch settings; the same instance is
        /// passed to every LayoutNode created here and to each tree's UpdateLayout call.
        /// </summary>
        [SerializeField]
        private SplitsLayoutSettings layoutSettings;


        /// <summary>
        /// Used for the rotation axes in the rotate methods and for placing new roots.
        /// </summary>
        private MindMapCamera _mindMapCamera;

        private TagsManager _tagsManager;

        private MindMapVisualsManager _visualsManager;

        /// <summary>
        /// Used only by BuildNodeData to refresh image file paths.
        /// </summary>
        private ImportImageManager _importImageManager;

        /// <summary>
        /// Used only to check the IngoreFolding state when deciding whether a folded node's
        /// children get visuals.
        /// </summary>
        private NodeStatesManager _nodeStatesManager;

        /// <summary>
        /// One entry per root node. List order is the root index used by GetRootNodeIndex and by
        /// the rootIndex argument of AddNewRootNode. It is also the order in which GetMapData
        /// writes roots back.
        /// </summary>
        private readonly List<SplitsLayoutTree> _trees = 
            new List<SplitsLayoutTree>();

        /// <summary>
        /// Registry of every live node by ID. OnNodeAdded fills it, and OnNodeDeleted and Clear
        /// empty it. GetNode, the duplicate checks and link resolution all read it.
        /// </summary>
        private readonly Dictionary<string, LayoutNode> _nodesById =
            new Dictionary<string, LayoutNode>();


        /// <summary>
        /// The five services are resolved once here and nothing else assigns these fields, so every
        /// method that uses them depends on Awake having run.
        /// </summary>
        protected virtual void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
            _tagsManager = ServiceLocator.Resolve<TagsManager>();
            _visualsManager = ServiceLocator.Resolve<MindMapVisualsManager>();
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
        }

        #region Map Node Data

        /// <summary>
        /// Rebuilds the saved node hierarchy from a layout tree's depth-first enumeration, using
        /// only each node's Depth. A cursor holds the last added leaf. When the next node is at the
        /// same or a shallower depth, the cursor climbs prevDepth - depth + 1 parents, so the new
        /// node becomes a child of the right ancestor. Example: after a node at depth 2, a node at
        /// depth 1 climbs two levels (2 to 1 to 0) and is added under the root.
        /// </summary>
        private NodesTreeLeaf<Node> BuildNodeFromTree(SplitsLayoutTree tree)
        {
            int prevDepth = 0;
            NodesTreeLeaf<Node> rootNodeData = null;
            foreach(var mapNode in tree.rootNode)
            {
                if (rootNodeData != null && prevDepth >= mapNode.Depth)
                {
                    for (; prevDepth >= mapNode.Depth; prevDepth--)
                    {
                        rootNodeData = rootNodeData.parent;
                    }
                }
                prevDepth = mapNode.Depth;
                bool isRoot = rootNodeData == null;
                Node nodeData = BuildNodeData(mapNode);

                if (isRoot)
                {
                    rootNodeData = new NodesTreeLeaf<Node>()
                    {
                        data = nodeData,
                    };
                }
                else
                {
                    // The leaf returned by AddChild becomes the cursor, so a following node one
                    // level deeper lands under it.
                    rootNodeData = rootNodeData.AddChild(nodeData);
                }
            }
            // Climbs back from the last added node by its depth. The returned leaf is therefore
            // the one built from the first enumerated node when that node has depth 0. An empty
            // enumeration returns null.
            for (; prevDepth > 0; prevDepth--)
            {
                rootNodeData = rootNodeData.parent;
            }
            return rootNodeData;
        }

        /// <summary>
        /// Copies the layout node's data into a new Node for saving. Only depth-1 nodes (first
        /// children of a root) get a position, taken from the layout settings for their branch
        /// direction. Deeper nodes and the root store null.
        /// </summary>
        private Node BuildNodeData(LayoutNode node)
        {
            Node nodeData = new Node(node.Data);
            nodeData.Position =
                node.Depth == 1 ?
                layoutSettings.GetNodePosition(node.BranchDirection) : null;

            // The image file path is refreshed from the import service, using the ID computed from
            // the crop data. If no imported image matches, the path copied from the layout node is
            // kept.
            if (nodeData.ImageData != null)
            {
                string id = _importImageManager.CalculateCroppedImageId(nodeData.ImageData);
                ImportedImageData imageData;
                if(_importImageManager.TryGetImportedImage(id, out imageData))
                {
                    nodeData.ImageData.FilePath = imageData.FilePath;
                }
            }
            return nodeData;
        }

        #endregion

        #region Tree Building & Rebuilding

        /// <summary>
        /// Creates visuals for every tree in list order; LoadMap calls this only after
        /// UpdateLayout, so visuals are created for nodes that already have a layout.
        /// </summary>
        private void CreateTreesObjects()
        {
            foreach (var mmTree in _trees)
            {
                CreateLayoutVisualsRecursively(mmTree.rootNode);
            }
        }

        /// <summary>
        /// Converts one saved root and its descendants into a SplitsLayoutTree, registering each
        /// node through OnNodeAdded as it is created. Each direct child of the root starts a
        /// branch. Its direction comes from the layout settings, and unless it already carries a
        /// positive color ID it gets a color from the root's NextColorId. Deeper nodes are placed
        /// with the same depth-climbing walk as BuildNodeFromTree, here over LayoutNode parents.
        /// </summary>
        private SplitsLayoutTree BuildTree(NodesTreeLeaf<Node> rootNode)
        {
            var mmTree = new SplitsLayoutTree();

            RootLayoutNode mmRootNode = new RootLayoutNode(rootNode.data, layoutSettings);
            mmTree.SetRoot(mmRootNode);
            // The root is registered before its ColorId is normalised; a negative root color ID is
            // raised to 0.
            OnNodeAdded(mmRootNode);
            if(mmRootNode.ColorId < 0)
            {
                mmRootNode.ColorId = 0;
            }
            foreach(var directChild in rootNode.DirectChildren)
            {
                int prevDepth = 0;
                LayoutNode prevMapNode = null;
                // Enumerates the branch that starts at this direct child. prevMapNode is reset for
                // each branch, so the first node of each branch is treated as the branch root.
                foreach (var node in directChild)
                {
                    if (prevMapNode != null && prevDepth >= node.Depth)
                    {
                        for (;prevDepth >= node.Depth; prevDepth--)
                        {
                            prevMapNode = prevMapNode.parent;
                        }
                    }
                    prevDepth = node.Depth;
                    bool isBranchRoot = prevMapNode == null;
                    var mapNode = CreateLayoutNode(node.data);
                    if (isBranchRoot)
                    {
                        mapNode.BranchDirection =
                            layoutSettings.GetNodeDirection(node.data);
                        // Branch roots with ColorId 0 or below take the root's next color;
                        // positive IDs from saved data are kept.
                        if (mapNode.ColorId <= 0) 
                        {
                            mapNode.SetColorIdRecursively(mmRootNode.NextColorId);
                        }
                        mmRootNode.AddNode(mapNode);
                    }
                    else
                    {
                        prevMapNode.AddNode(mapNode);
                    }
                    OnNodeAdded(mapNode);
                    prevMapNode = mapNode;
                }
            }
            return mmTree;
        }

        /// <summary>
        /// Tests a sphere of radius 10 around the requested point against colliders on the "Mind
        /// Map Element" layer. A free spot is returned unchanged. Otherwise NewRootPositionResolver
        /// picks another point from the camera transform, the current trees and the visuals
        /// service.
        /// </summary>
        public Vector3 GetNewRootPosition(Vector3 desiredPosition)
        {
            bool intersects = Physics.CheckSphere(
              desiredPosition, 10, LayerMask.GetMask("Mind Map Element"));
            if(!intersects)
            {
                return desiredPosition;
            }
            var resolver = new NewRootPositionResolver(
                desiredPosition, _mindMapCamera.CachedTransform, _trees, _visualsManager);
            desiredPosition = resolver.ResolveNewRootPosition();
            return desiredPosition;
        }

        /// <summary>
        /// Rotates each tree's transform relative to the camera by the same Euler increment. The
        /// resulting rotation is written back into the root's Rotation so the model matches the
        /// scene. The visuals service is notified once, after all roots are done.
        /// </summary>
        public void RotateMindMap(Vector3 eulerIncrement)
        {
            foreach(var rootNode in RootNodes)
            {
                var tree = _visualsManager.GetTree(rootNode.ID);
                var newRotation = tree.CachedTransform.RotateSelfRelativeTo(
                    _mindMapCamera.CachedTransform, eulerIncrement);
                rootNode.Rotation = newRotation.eulerAngles;
            }
            _visualsManager.OnMindMapRotated();
        }

        /// <summary>
        /// Rotates only the tree that contains rotateAround, turning its root position and
        /// orientation around the world position of that node's core. axisX holds the camera's up
        /// direction and axisY its right direction. The x input, with its sign flipped, turns
        /// around camera up, and the y input turns around camera right, so the motion follows the
        /// view rather than the tree's own axes.
        /// </summary>
        public void RotateMindMapAround(LayoutNode rotateAround, Vector3 eulerIncrement)
        {
            var rotateAroundCore = GetNodeCore(rotateAround.ID);
            var tree = _visualsManager.GetTree(rotateAround.RootNodeId);
            var axisX = _mindMapCamera.CachedTransform.TransformDirection(Vector3.up);
            var axisY = _mindMapCamera.CachedTransform.TransformDirection(Vector3.right);
            var rotationIncrement = Quaternion.AngleAxis(-eulerIncrement.x, axisX) * 
                Quaternion.AngleAxis(eulerIncrement.y, axisY);

            var rootPosition = tree.Root.LocalLayoutPosition;
            var forward = tree.CachedTransform.forward;
            var up = tree.CachedTransform.up;
            // Together the two matrices map a point p to pivot + R·(p − pivot): the first moves
            // the pivot to the origin, the second rotates and moves it back. Example: pivot
            // (1,0,0), point (2,0,0), 90° about world up gives (1,0,-1). Directions go through
            // MultiplyVector, which drops the translation, so forward and up are only rotated.
            var shiftMatrix = Matrix4x4.TRS(
                -rotateAroundCore.CachedTransform.position, Quaternion.identity, Vector3.one);
            rootPosition = shiftMatrix.MultiplyPoint3x4(rootPosition);
            forward = shiftMatrix.MultiplyVector(forward);
            up = shiftMatrix.MultiplyVector(up);

            var rotationMatrix = Matrix4x4.TRS(
                rotateAroundCore.CachedTransform.position, rotationIncrement, Vector3.one);
            rootPosition = rotationMatrix.MultiplyPoint3x4(rootPosition);
            forward = rotationMatrix.MultiplyVector(forward);
            up = rotationMatrix.MultiplyVector(up);

            tree.Root.LocalLayoutPosition = rootPosition;
            // The rotated forward and up rebuild the orientation, which is stored as Euler angles
            // on the root, as RotateMindMap does.
            Quaternion r = new Quaternion();
            r.SetLookRotation(forward, up);
            tree.Root.Rotation = r.eulerAngles;

            _visualsManager.OnMindMapRotated();
        }

        /// <summary>
        /// -1 is treated as "no custom color". With affectChildren, the new color spreads to nodes
        /// that have no custom color or still share the node's old one, and marks them as
        /// inheriting; nodes with another custom color keep it. Without it, nodes sharing the old
        /// color are reset to -1 and stop inheriting, and then only this node gets the new color.
        /// Example: the node and a child have 3 and a grandchild has 5. The child follows (or
        /// resets), and the grandchild keeps 5 in both modes.
        /// </summary>
        public void SetNodeCustomColor(LayoutNode node, int customColorId, bool affectChildren)
        {
            // Read before any change, because both passes compare descendants against the old
            // value.
            int oldCustomColor = node.CustomColorId;
            node.ShouldChildrenInheritCustomColor = affectChildren;
            if (affectChildren)
            {
                node.ForEach(
                    (n) => { 
                        if (n.CustomColorId != -1 && n.CustomColorId != oldCustomColor)
                        {
                            return;
                        }
                        n.CustomColorId = customColorId;
                        n.ShouldChildrenInheritCustomColor = true;
                    },
                    n => n.CustomColorId == -1 || n.CustomColorId == oldCustomColor || !n.ShouldChildrenInheritCustomColor);
            }
            else
            {
                node.ForEach(
                    (n) => {
                        if (n.CustomColorId != oldCustomColor)
                        {
                            return;
                        }
                        n.CustomColorId = -1;
                        n.ShouldChildrenInheritCustomColor = false; 
                        },
                    n => n.CustomColorId == oldCustomColor || !n.ShouldChildrenInheritCustomColor);
                // Assigned after the reset pass, so a -1 written by that pass cannot overwrite it.
                node.CustomColorId = customColorId;
            }
            // Refreshes graphics for the whole subtree, since either branch may change the colors
            // of descendants.
            UpdateNodeAndChildrenGraphics(node);
        }

        /// <summary>
        /// Clears the image and redraws only when there is one, so a node without an image is left
        /// untouched.
        /// </summary>
        public void DeleteNodeImage(LayoutNode node)
        {
            if(node.ImageData != null)
            {
                node.ImageData = null;
                _visualsManager.UpdateNodeGrpahics(node);
            }
        }

        /// <summary>
        /// Clears any existing image first, which also redraws, then sets the new crop data and
        /// redraws again. Returns the same node.
        /// </summary>
        public LayoutNode EditImageNodeData(LayoutNode node, CroppedImageData imageData)
        {
            if(node.ImageData != null)
            {
                DeleteNodeImage(node);
            }
            node.ImageData = imageData;
            _visualsManager.UpdateNodeGrpahics(node);
            return node;
        }

        /// <summary>
        /// If the two nodes are already linked by an arrow, the call becomes a two-way arrow
        /// instead. Otherwise the arrow is drawn and then recorded twice under one new ID: an
        /// ArrowLink on the source and a matching ArrowTarget on the destination. That pairing is
        /// how the unlink and reapply helpers find the other side.
        /// </summary>
        public ArrowLink LinkNodesWithUnidirectionalArrow(LayoutNode from, LayoutNode to)
        {
            if(from.IsLinkedWithArrow(to))
            {
                return LinkNodesWithBidirectionalArrow(from, to);
            }

            var fromCore = _visualsManager.GetNodeCore(from.ID);
            var toCore = _visualsManager.GetNodeCore(to.ID);
            _visualsManager.SetupUnidirectionalArrow(fromCore, toCore);

            var arrowLink = new ArrowLink()
            {
                Source = from.ID,
                Destination = to.ID,
                Id = GenerateRandomId(),
            };
            from.ArrowLinks.Add(arrowLink);

            var arrowTarget = new ArrowTarget()
            {
                Source = from.ID,
                Destination = to.ID,
                Id = arrowLink.Id
            };
            to.ArrowTargets.Add(arrowTarget);

            return arrowLink;
        }

        /// <summary>
        /// Removes any arrow in either direction between the two nodes first, so only one two-way
        /// record exists afterwards. The new record is kept on from as an ArrowLink and on to as an
        /// ArrowTarget, both flagged bidirectional.
        /// </summary>
        public ArrowLink LinkNodesWithBidirectionalArrow(LayoutNode from, LayoutNode to)
        {
            DeleteArrowLink(from, to);
            DeleteArrowLink(to, from);

            var fromCore = _visualsManager.GetNodeCore(from.ID);
            var toCore = _visualsManager.GetNodeCore(to.ID);
            _visualsManager.SetupBidirectionalArrow(fromCore, toCore);

            var arrowLink = new ArrowLink()
            {
                Source = from.ID,
                Destination = to.ID,
                Id = GenerateRandomId(),
                IsBidirectional = true,
            };
            from.ArrowLinks.Add(arrowLink);

            var arrowTarget = new ArrowTarget()
            {
                Source = from.ID,
                Destination = to.ID,
                Id = arrowLink.Id,
                IsBidirectional = true
            };
            to.ArrowTargets.Add(arrowTarget);
            return arrowLink;
        }

        /// <summary>
        /// Only an arrow stored on from with exactly these ends is removed. An arrow recorded the
        /// other way needs the call with the arguments swapped, as LinkNodesWithBidirectionalArrow
        /// does.
        /// </summary>
        public void DeleteArrowLink(LayoutNode from, LayoutNode to)
        {
            var arrowLink = 
                from.ArrowLinks.Find((link) => link.Source == from.ID && link.Destination == to.ID);
            if (arrowLink == null)
            {
                return;
            }
            // RemoveAll drops every entry with the same ends, not only the one found. The found
            // entry is what the visuals service uses to delete the drawn arrow.
            from.ArrowLinks.RemoveAll((link) => link.Source == from.ID && link.Destination == to.ID);
            to.ArrowTargets.RemoveAll((target) => target.Source == from.ID && target.Destination == to.ID);
            _visualsManager.DeleteArrow(arrowLink);
            // When the two nodes are also parent and child, the ordinary tree link is added back,
            // with the parent as the first argument.
            if (from.Parent != null && from.Parent.ID == to.ID)
            {
                _visualsManager.AddLink(to, from);
            }
            else if (to.Parent != null && to.Parent.ID == from.ID)
            {
                _visualsManager.AddLink(from, to);
            }
        }

        /// <summary>
        /// Restores a live node from a saved copy with the same ID. The live subtree is removed
        /// from view and unregistered before FillWith, so stale IDs and tags leave the registry;
        /// the filled subtree is then registered again. Visuals are rebuilt only when no folded
        /// ancestor hides the node. Logs an error and returns null if the ID is not registered.
        /// </summary>
        public LayoutNode RecoverNodeState(LayoutNode nodeState)
        {
            var node = GetNode(nodeState.ID); 

            if(node == null)
            {
                Log.Error("Failed to recover node state for node with ID " + nodeState.ID);
                return null;
            }
            DeleteLayoutVisualsRecursively(node);
            node.ForEach(OnNodeDeleted);

            node.FillWith(nodeState);
            node.ForEach(OnNodeAdded);
            
            if(!node.IsInsideFoldedNode())
            {
                RebuildNodeVisuals(node);
            }

            return node;
        }

        /// <summary>
        /// Stores the link on the source as the target's ID and adds a LinkTarget on the target, so
        /// the target knows who points at it. No visuals are touched here.
        /// </summary>
        public virtual void LinkNode(LayoutNode node, LayoutNode linkTo)
        {
            node.Link = linkTo.ID;
            var linkTarget = new LinkTarget()
            {
                source = node.ID,
                destination = linkTo.ID,
            };
            linkTo.LinkTargets.Add(linkTarget);
        }

        /// <summary>
        /// Removes the back-reference on the linked node, if it is still registered, before
        /// clearing the link on this node.
        /// </summary>
        public virtual void UnlinkNode(LayoutNode node)
        {
            var linkedNode = GetNode(node.Link);
            if(linkedNode != null)
            {
                linkedNode.LinkTargets.RemoveAll(lt => lt.source == node.ID);
            }
            node.Link = null;
        }

        /// <summary>
        /// Applies UnlinkEverything to the node and then to each child subtree, depth first.
        /// </summary>
        public void UnlinkEverythingRecursively(LayoutNode node)
        {
            UnlinkEverything(node);
            foreach(var child in node.Children)
            {
                UnlinkEverythingRecursively(child);
            }
        }
        /// <summary>
        /// Drops plain links and arrows in both directions for this one node; its children are
        /// untouched.
        /// </summary>
        public virtual void UnlinkEverything(LayoutNode node)
        {
            UnlinkAllLinksToNode(node);
            UnlinkAllArrows(node);
        }

        /// <summary>
        /// Clears this node's outgoing link and the matching entry on its target. It then clears
        /// the Link of every node that points here, and finally forgets those incoming entries.
        /// </summary>
        private void UnlinkAllLinksToNode(LayoutNode node)
        {
            if (node.HasLinkToNode)
            {
                var linkedNode = GetNode(node.Link);
                if (linkedNode != null)
                {
                    linkedNode.LinkTargets.RemoveAll(lt => lt.source == node.ID);
                }
                node.Link = null;
            }
            foreach (var linkTarget in node.LinkTargets)
            {
                var sourceNode = GetNode(linkTarget.source);
                if (sourceNode != null)
                {
                    sourceNode.Link = null;
                }
            }
            node.LinkTargets.Clear();
        }

        /// <summary>
        /// For each arrow starting here, the matching ArrowTarget on the destination is removed by
        /// arrow ID. For each arrow ending here, the matching ArrowLink on the source is removed.
        /// Other ends that are not registered are skipped. Only the model lists change; drawn
        /// arrows are not deleted here.
        /// </summary>
        public void UnlinkAllArrows(LayoutNode node)
        {
            foreach (var arrowLink in node.ArrowLinks)
            {
                var destinationNode = GetNode(arrowLink.Destination);
                if (destinationNode == null)
                {
                    continue;
                }
                destinationNode.ArrowTargets.RemoveAll(
                    (target) => target.Id == arrowLink.Id);
            }
            foreach (var arrowTarget in node.ArrowTargets)
            {
                var sourceNode = GetNode(arrowTarget.Source);
                if (sourceNode == null)
                {
                    continue;
                }
                sourceNode.ArrowLinks.RemoveAll(
                    (arrowLink) => arrowLink.Id == arrowTarget.Id);
            }
            node.ArrowLinks.Clear();
            node.ArrowTargets.Clear();
        }

        /// <summary>
        /// Rebuilds missing counterpart records for the node and all descendants. AddNewRootNode
        /// and RebuildNodeVisuals call it after a subtree is registered again.
        /// </summary>
        public void ReapplyAllLinksRecursively(LayoutNode node)
        {
            ReapplyAllLinks(node);
            foreach(var child in node.Children)
            {
                ReapplyAllLinksRecursively(child);
            }
        }

        public void ReapplyAllLinks(LayoutNode node)
        {
            ReapplyLinksToNode(node);
            ReapplyAllArrowLinks(node);
        }

        /// <summary>
        /// The back-reference on the linked node is added only when none with this source exists,
        /// so repeated calls add no duplicates. For incoming entries, a source node without a link
        /// gets it back; a source that already links somewhere is not changed.
        /// </summary>
        private void ReapplyLinksToNode(LayoutNode node)
        {
            if (node.HasLinkToNode)
            {
                var linkedNode = GetNode(node.Link);
                if (linkedNode != null &&
                    linkedNode.LinkTargets.Find(lt => lt.source == node.ID) == null)
                {
                    var linkTarget = new LinkTarget()
                    {
                        source = node.ID,
                        destination = linkedNode.ID,
                    };
                    linkedNode.LinkTargets.Add(linkTarget);
                }
            }
            foreach (var target in node.LinkTargets)
            {
                var sourceNode = GetNode(target.source);
                if (sourceNode != null && !sourceNode.HasLinkToNode)
                {
                    sourceNode.Link = target.destination;
                }
            }
        }

        /// <summary>
        /// Same pairing for arrows, keyed by arrow ID. An ArrowLink with no matching ArrowTarget on
        /// its destination gets one built from it, and an ArrowTarget with no matching ArrowLink on
        /// its source gets one built from it. Ends that GetNode cannot find are skipped.
        /// </summary>
        private void ReapplyAllArrowLinks(LayoutNode node)
        {
            foreach (var arrowLink in node.ArrowLinks)
            {
                var destinationNode = GetNode(arrowLink.Destination);
                if (destinationNode == null)
                {
                    continue;
                }
                if (destinationNode.ArrowTargets.Find(link => link.Id == arrowLink.Id) == null)
                {
                    var arrowTarget = new ArrowTarget(arrowLink);
                    destinationNode.ArrowTargets.Add(arrowTarget);
                }
            }
            foreach (var arrowTarget in node.ArrowTargets)
            {
                var sourceNode = GetNode(arrowTarget.Source);
                if (sourceNode == null)
                {
                    continue;
                }

                if(sourceNode.ArrowLinks.Find(link => link.Id == arrowTarget.Id) == null)
                {
                    var arrowLink = new ArrowLink(arrowTarget);
                    sourceNode.ArrowLinks.Add(arrowLink);
                }
            }
        }

        #endregion

        #region Map Methods

        /// <summary>
        /// Empties the tags, the visuals and the ID registry. _trees is left as it is; LoadMap
        /// clears it right after calling this.
        /// </summary>
        public void Clear()
        {
            _tagsManager.Clear();
            _visualsManager.Clear();
            _nodesById.Clear();
        }

        /// <summary>
        /// Removes a subtree from the map but, unlike DeleteNode, leaves its link and arrow records
        /// in place. The node is looked up again by ID, so the registered instance is the one
        /// detached, and an unregistered ID returns early. Visuals go first. Then the node is
        /// detached from its parent and its tree link removed, or its whole tree is dropped when it
        /// is a root. Last, every node in the subtree is unregistered.
        /// </summary>
        public void SoftDeleteNode(LayoutNode node)
        {
            node = GetNode(node.ID);
            if (node == null)
            {
                return;
            }
            DeleteLayoutVisualsRecursively(node);
            if (!node.IsRoot)
            {
                _visualsManager.DeleteLink(node.Parent.ID, node.ID);
                var parent = GetNode(node.Parent.ID);
                parent.DetachChild(node);
            }
            else
            {
                DeleteRoot(node.ID);
            }

            node.ForEach(OnNodeDeleted);
        }

        /// <summary>
        /// Full removal of a subtree: visuals, then all links and arrows of every node in it, then
        /// unregistration. It then detaches the node or drops its tree, and finally lets the
        /// visuals service clean up the subtree's nodes.
        /// </summary>
        public void DeleteNode(LayoutNode node)
        {
            DeleteLayoutVisualsRecursively(node);
            // Must come before OnNodeDeleted. The unlink helpers find the other ends through
            // GetNode, and ends inside this same subtree would no longer be found once
            // unregistered.
            UnlinkEverythingRecursively(node);
            node.ForEach(OnNodeDeleted);

            if (!node.IsRoot)
            {
                _visualsManager.DeleteLink(node.Parent.ID, node.ID);
                var parent = GetNode(node.Parent.ID);
                parent.DetachChild(node);
            }
            else
            {
                DeleteRoot(node.ID);
                _visualsManager.DeleteTree(node.ID);
            }
            _visualsManager.DeleteNodesRecursively(node);
        }

        public void DeleteLayoutVisualsRecursively(LayoutNode node)
        {
            DeleteLayoutVisuals(node);
            foreach(var child in node.Children)
            {
                DeleteLayoutVisualsRecursively(child);
            }
        }

        public void DeleteLayoutVisuals(LayoutNode node)
        {
            _visualsManager.DeleteVisuals(node);
        }

        public void CreateLayoutVisuals(LayoutNode node)
        {
            _visualsManager.CreateLayoutVisuals(node);
        }

        public void CreateLayoutVisualsRecursively(LayoutNode node)
        {
            CreateNodesLayoutVisualsRecursively(node);
            CreateArrowsLayoutVisualsRecursively(node);
        }

        /// <summary>
        /// A folded node still gets its own visuals, but its descendants are skipped unless the
        /// node is in the IngoreFolding state.
        /// </summary>
        private void CreateNodesLayoutVisualsRecursively(LayoutNode node)
        {
            CreateLayoutVisuals(node);
            if (node.IsFolded && 
                !_nodeStatesManager.IsInState(node.ID, LayoutNodeStateType.IngoreFolding))
            {
                return;
            }
            foreach (var child in node.Children)
            {
                CreateNodesLayoutVisualsRecursively(child);
            }
        }

        /// <summary>
        /// Arrows follow the same folding rule as nodes, so arrows of hidden descendants are not
        /// created.
        /// </summary>
        public void CreateArrowsLayoutVisualsRecursively(LayoutNode node)
        {
            CreateArrowsLayoutVisuals(node);
            if (node.IsFolded && 
                !_nodeStatesManager.IsInState(node.ID, LayoutNodeStateType.IngoreFolding))
            {
                return;
            }
            foreach(var child in node.Children)
            {
                CreateArrowsLayoutVisualsRecursively(child);
            }
        }

        public void CreateArrowsLayoutVisuals(LayoutNode node)
        {
            _visualsManager.CreateArrowsLayoutVisuals(node);
        }

        public void UpdateNodeGrpahics(LayoutNode node)
        {
            _visualsManager.UpdateNodeGrpahics(node);
        }

        /// <summary>
        /// Redraws the node and then each child subtree, depth first; folding is not checked here.
        /// </summary>
        public void UpdateNodeAndChildrenGraphics(LayoutNode node)
        {
            UpdateNodeGrpahics(node);
            foreach(var child in node.Children)
            {
                UpdateNodeAndChildrenGraphics(child);
            }
        }

        /// <summary>
        /// Order matters. The subtree's visuals are removed while the node still owns them. The
        /// whole tree's cached real positions are cleared so layout recomputes them. Layout runs
        /// with the node folded. Then only the folded node's own visuals and arrows are recreated,
        /// before positions are pushed for the whole tree.
        /// </summary>
        public void FoldNode(LayoutNode node)
        {
            node.IsFolded = true;
            DeleteLayoutVisualsRecursively(node);
            ClearTreeRealPositions(node.RootNodeId);
            UpdateLayout();
            CreateLayoutVisuals(node);
            CreateArrowsLayoutVisuals(node);
            UpdateTreePositions(node.RootNodeId);
        }

        /// <summary>
        /// Pushes each node's position to the visuals, starting at the tree's root and following
        /// DirectChildren.
        /// </summary>
        private void UpdateTreePositions(string rootNodeId)
        {
            LayoutNode root = GetNode(rootNodeId);
            UpdatePositionRecursively(root);
        }

        private void UpdatePositionRecursively(LayoutNode node)
        {
            _visualsManager.UpdateNodePosition(node);
            foreach(var child in node.DirectChildren)
            {
                UpdatePositionRecursively(child);
            }
        }

        /// <summary>
        /// Resets RealLocalPosition to null through ForEachUnfolded, starting at the tree's root.
        /// </summary>
        private void ClearTreeRealPositions(string rootNodeId)
        {
            LayoutNode root = GetNode(rootNodeId);
            root.ForEachUnfolded((n) => { n.RealLocalPosition = null; });
        }

        /// <summary>
        /// Same steps as FoldNode, but after the new layout the visuals are recreated recursively.
        /// Descendants that are folded themselves still hide their own children.
        /// </summary>
        public void UnfoldNode(LayoutNode node)
        {
            node.IsFolded = false;
            DeleteLayoutVisualsRecursively(node);
            ClearTreeRealPositions(node.RootNodeId);
            UpdateLayout();
            CreateLayoutVisualsRecursively(node);
            UpdateTreePositions(node.RootNodeId);
        }

        /// <summary>
        /// Returns a clone of the subtree with new node IDs and new arrow IDs. All nodes are
        /// renamed in a first pass, so the second pass can remap any link or arrow end that points
        /// inside the clone; ends outside it keep their old IDs. Arrow IDs share one map. Example:
        /// arrow "a" from clone node X to clone node Y ends up with the same new ID on X's
        /// ArrowLink and on Y's ArrowTarget, whichever node is visited first.
        /// </summary>
        public LayoutNode InstantiateNodes(LayoutNode from)
        {
            LayoutNode node = from.Clone();
            Dictionary<string, string> nodesIdMap = new Dictionary<string, string>();
            Dictionary<string, string> arrowLinksIdMap = new Dictionary<string, string>();
            // The first pass only renames; nodesIdMap must be complete before any reference is
            // remapped.
            node.ForEach((n) => 
            {
                string newId = GenerateRandomId();
                nodesIdMap[n.ID] = newId;
                n.ID = newId;
            });
            node.ForEach((n) =>
            {
                if (n.HasLinkToNode && nodesIdMap.ContainsKey(n.Link))
                {
                    n.Link = nodesIdMap[n.Link];
                }
                foreach(var arrowLink in n.ArrowLinks)
                {
                    arrowLink.Source = n.ID;
                    if (arrowLinksIdMap.ContainsKey(arrowLink.Id))
                    {
                        arrowLink.Id = arrowLinksIdMap[arrowLink.Id];
                    }
                    else
                    {
                        string newLinkId = GenerateRandomId();
                        arrowLinksIdMap[arrowLink.Id] = newLinkId;
                        arrowLink.Id = newLinkId;
                    }
                    if (nodesIdMap.ContainsKey(arrowLink.Destination))
                    {
                        arrowLink.Destination = nodesIdMap[arrowLink.Destination];
                    }
                }
                // One-way incoming arrows are dropped from every node of the copy. Two-way ones
                // are kept and remapped like the outgoing arrows.
                n.ArrowTargets.RemoveAll(target => !target.IsBidirectional);
                foreach (var arrowTarget in n.ArrowTargets)
                {
                    arrowTarget.Destination = n.ID;
                    if (arrowLinksIdMap.ContainsKey(arrowTarget.Id))
                    {
                        arrowTarget.Id = arrowLinksIdMap[arrowTarget.Id];
                    }
                    else
                    {
                        string newArrowId = GenerateRandomId();
                        arrowLinksIdMap[arrowTarget.Id] = newArrowId;
                        arrowTarget.Id = newArrowId;
                    }
                    if (nodesIdMap.ContainsKey(arrowTarget.Source))
                    {
                        arrowTarget.Source = nodesIdMap[arrowTarget.Source];
                    }
                }
            });
            // Incoming plain links are cleared on the clone's top node only; deeper nodes keep
            // theirs.
            node.LinkTargets.Clear();
            nodesIdMap.Clear();
            arrowLinksIdMap.Clear();
            return node;
        }

        public void ApplyNewNodeEffectRecursively(LayoutNode node)
        {
            _visualsManager.ApplyNewNodeEffectRecursively(node);
        }

        public bool TryGetNodeLabel(LayoutNode node, out NodeLabel label)
        {
            return TryGetNodeLabel(node.ID, out label);
        }

        public bool TryGetNodeLabel(string nodeId, out NodeLabel label)
        {
            return _visualsManager.TryGetNodeVisualElement<NodeLabel>(nodeId, out label);
        }

        public NodeCore GetNodeCore(string nodeId)
        {
            return _visualsManager.GetNodeCore(nodeId);
        }

        #endregion

        #region Utilities
        /// <summary>
        /// Concatenates, as decimal text, the current UTC time as a Windows file time
        /// (100-nanosecond ticks) and a random number from 0 up to but not including
        /// Int32.MaxValue. Uniqueness is not checked here; clashes are reported when nodes are
        /// registered, by VerifyAddNodeOperation and OnNodeAdded.
        /// </summary>
        public static string GenerateRandomId()
        {
            string id =
                DateTime.UtcNow.ToFileTime().ToString() +
                UnityEngine.Random.Range(0, Int32.MaxValue);
            return id;
        }

        /// <summary>
        /// Unregisters one node and its tags; callers apply it to a subtree with ForEach. Removing
        /// an unknown ID leaves the registry unchanged.
        /// </summary>
        protected void OnNodeDeleted(LayoutNode node)
        {
            _nodesById.Remove(node.ID);
            _tagsManager.RemoveAllTags(node);
        }
        /// <summary>
        /// A duplicate ID is logged but still overwrites the earlier entry, so the last node
        /// registered under that ID wins.
        /// </summary>
        protected void OnNodeAdded(LayoutNode node)
        {
            if(_nodesById.ContainsKey(node.ID))
            {
                Debug.LogError("Writing new node id <" + node.ID + ">, while it already registered.");
            }
            _nodesById[node.ID] = node;
            _tagsManager.RegisterAllTags(node);
        }

        /// <summary>
        /// Returns null for an unknown ID after logging a warning, which is why callers check the
        /// result.
        /// </summary>
        public LayoutNode GetNode(string id)
        {
            LayoutNode node = null;
            if (!_nodesById.TryGetValue(id, out node))
            {
                Log.Warning(String.Format("Failed to find node with id {0}", id));
            }
            return node;
        }

        /// <summary>
        /// First everything current is cleared. Each saved root becomes a layout tree, which
        /// registers its nodes, and layout runs for all trees. Visuals are created last, so they
        /// use the computed positions.
        /// </summary>
        public void LoadMap(Map map)
        {
            Clear();
            _trees.Clear();
            var rootNodes = map.NodesTree.RootNodes;
            foreach (var rootNode in rootNodes)
            {
                var mmTree = BuildTree(rootNode);
                _trees.Add(mmTree);
            }
            UpdateLayout();
            CreateTreesObjects();
        }

        /// <summary>
        /// Lays out each tree with the shared settings, then lets the visuals service apply the
        /// result.
        /// </summary>
        public void UpdateLayout()
        {
            foreach (var mmTree in _trees)
            {
                mmTree.UpdateLayout(layoutSettings);
            }
            _visualsManager.UpdateLayout();
        }

        /// <summary>
        /// Converts each tree in list order, so root order in the result matches _trees.
        /// </summary>
        public NodesTree<Node> GetMapData()
        {
            NodesTree<Node> map = new NodesTree<Node>();
            foreach(var mmTree in _trees)
            {
                NodesTreeLeaf<Node> rootNode = BuildNodeFromTree(mmTree);

                map.AddChild(rootNode);
            }

            return map;
        }

        /// <summary>
        /// Only removes the tree entry. Registry and visuals cleanup is done by the callers,
        /// SoftDeleteNode and DeleteNode.
        /// </summary>
        public void DeleteRoot(string nodeId)
        {
            _trees.RemoveAll(
                (tree) => tree.rootNode.ID == nodeId);
        }

        /// <summary>
        /// Creates a node with a new ID that is neither attached nor registered.
        /// </summary>
        public LayoutNode CreateLayoutNode()
        {
            Node nodeData = new Node() { Id = GenerateRandomId() };

            return CreateLayoutNode(nodeData);
        }

        public LayoutNode CreateLayoutNode(Node nodeData)
        {
            LayoutNode node = new LayoutNode(layoutSettings, nodeData);

            return node;
        }

        /// <summary>
        /// Returns null when the child's ID is already registered. Under a root, the child is
        /// rebuilt from its data as a new LayoutNode and given the root's next color; that new
        /// object is what gets added and returned. Only the returned node itself is registered, and
        /// no layout or visuals are updated here.
        /// </summary>
        public LayoutNode AddChildTo(LayoutNode parent, LayoutNode child)
        {
            if(!VerifyAddNodeOperation(child))
            {
                return null;
            }
            if (parent.IsRoot)
            {
                child = new LayoutNode(layoutSettings, child.Data);
                RootLayoutNode rootNode = (RootLayoutNode)parent;
                child.SetColorIdRecursively(rootNode.NextColorId);
            }
            parent.AddNode(child);
            OnNodeAdded(child);
            return child;
        }

        /// <summary>
        /// Creates a node with a new ID and the given text under node's parent. For a first-level
        /// sibling, the branch direction comes from the branch settings of the existing node's
        /// direction, and the color comes from the root. The tree link and visuals are then
        /// created, the node registered and the layout updated, in that order.
        /// </summary>
        public LayoutNode AddSiblingTo(LayoutNode node, string text)
        {
            LayoutNode parent = node.parent;

            Node nodeData = new Node()
            {
                Id = GenerateRandomId(),
                Text = text
            };

            var newNode =
                parent.IsRoot 
                ? 
                new LayoutNode(layoutSettings, layoutSettings.GetBranchSetttings(node.BranchDirection).BranchDirection, nodeData) 
                : 
                CreateLayoutNode(nodeData);
 
            parent.AddNode(newNode);

            if (parent.IsRoot)
            {
                RootLayoutNode rootNode = (RootLayoutNode)parent;
                newNode.SetColorIdRecursively(rootNode.NextColorId);
            }

            _visualsManager.AddLink(parent, newNode);
            CreateLayoutVisuals(newNode);

            OnNodeAdded(newNode);
            UpdateLayout();
            return newNode;
        }

        /// <summary>
        /// Creates a RootLayoutNode with a new ID that is not registered; AddNewRootNode adds it to
        /// the map.
        /// </summary>
        public LayoutNode CreateNewRootLayoutNode()
        {
            Node nodeData = new Node() { Id = GenerateRandomId() };

            return new RootLayoutNode(nodeData, layoutSettings);
        }

        /// <summary>
        /// Returns null if the ID is already registered. Otherwise it appends the root as a new
        /// tree, lays that tree out, registers the root and creates its visuals.
        /// </summary>
        public RootLayoutNode AddNewRootNode(RootLayoutNode node)
        {
            if(!VerifyAddNodeOperation(node))
            {
                return null;
            }
            var tree = new SplitsLayoutTree();
            tree.SetRoot(node);
            _trees.Add(tree);
            tree.UpdateLayout(layoutSettings);
            OnNodeAdded(node);
            CreateLayoutVisuals(node);
            return node;
        }

        private bool VerifyAddNodeOperation(LayoutNode node)
        {
            if (_nodesById.ContainsKey(node.ID))
            {
                Log.Error("Trying to add node with id: "
                    + node.ID + " while this id is already registered. Aborting operation.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns an existing subtree into a top-level tree at the given position. Its nodes are
        /// unregistered first and their real positions cleared. A root that already has a tree is
        /// taken out of _trees so it can be reinserted at rootIndex; a root without one gets a new
        /// tree. A non-root node is replaced by a new RootLayoutNode built from its data, with
        /// color 0. Its direct children move under the new root, and each takes the old node's
        /// branch direction recursively.
        /// </summary>
        public LayoutNode AddNewRootNode(Vector3 realLocalPosition, LayoutNode node, int rootIndex = -1)
        {
            node.ForEach(n =>
            {
                n.RealLocalPosition = null;
                OnNodeDeleted(n);
            });
            RootLayoutNode rootNode = node as RootLayoutNode;
            SplitsLayoutTree mmTree;
            if(rootNode != null)
            {
                mmTree = _trees.Find(t => t.rootNode.ID == node.ID);
                if (mmTree == null)
                {
                    mmTree = new SplitsLayoutTree();
                    mmTree.SetRoot(rootNode);
                }
                else
                {
                    _trees.Remove(mmTree);
                }
            }
            else
            {

                LayoutNode basicNode = node;
                rootNode = new RootLayoutNode(
                    basicNode.Data, layoutSettings);
                rootNode.ColorId = 0;
                mmTree = new SplitsLayoutTree();
                mmTree.SetRoot(rootNode);

                foreach(var child in basicNode.DirectChildren)
                {
                    child.SetBranchDirectionRecursively(basicNode.BranchDirection);
                    rootNode.AddNode(child);
                }
            }
            

            // -1 or any index past the end appends. Example: rootIndex 5 with three trees makes
            // the tree the fourth entry.
            if(rootIndex == -1 || rootIndex >= _trees.Count)
            {
                _trees.Add(mmTree);
            }
            else
            {
                _trees.Insert(rootIndex, mmTree);
            }

            rootNode.LocalLayoutPosition = realLocalPosition;
            ((LayoutNode)rootNode).ForEach(OnNodeAdded);
            // Runs after registration, so GetNode can find the other ends of the links.
            ReapplyAllLinksRecursively(rootNode);
            mmTree.UpdateLayout(layoutSettings);
            CreateLayoutVisualsRecursively(rootNode);
            return rootNode;
        }

        public void SetNodeCustomPosition(LayoutNode mapNode, Vector3 localPosition)
        {
            mapNode.SetCustomLocalLayoutPosition(localPosition);
        }

        /// <summary>
        /// Inserts a copy of target under newParent, at index, or at the end when index is -1.
        /// Returns null if target's ID is registered. The copy is a new node built from target's
        /// data, plus copies of its direct children, and the whole pasted subtree is registered.
        /// Under a root the copy takes the root's next color, and its custom position is always
        /// cleared. The tree is then laid out again, newParent's visuals are rebuilt unless a
        /// folded ancestor hides them, and positions are pushed for the whole tree.
        /// </summary>
        public LayoutNode PasteIntoNode(LayoutNode target, LayoutNode newParent, int index = -1)
        {
            if(!VerifyAddNodeOperation(target))
            {
                return null;
            }
            target.ForEach(OnNodeDeleted);
            Node reparentedNodeData = new Node(target.Data);

            LayoutNode reparentedLayoutNode;
            if (newParent.IsRoot)
            {
                RootLayoutNode rootNode = newParent as RootLayoutNode;
                reparentedLayoutNode = new LayoutNode(layoutSettings, reparentedNodeData);
                reparentedLayoutNode.SetColorIdRecursively(rootNode.NextColorId);
            }
            else
            {
                reparentedLayoutNode = CreateLayoutNode(reparentedNodeData);
            }
            reparentedLayoutNode.HasCustomPosition = false;
            if (index == -1)
            {
                newParent.AddNode(reparentedLayoutNode);
            }
            else
            {
                newParent.InsertNode(reparentedLayoutNode, index);
            }

            LayoutNode clonedChildNode;
            foreach (LayoutNode child in target.DirectChildren)
            {
                // Children are copied with the LayoutNode copy constructor; the original direct
                // children are not moved.
                clonedChildNode = new LayoutNode(child);
                reparentedLayoutNode.AddNode(clonedChildNode);
            }

            reparentedLayoutNode.ForEach(OnNodeAdded);

            // Looked up by the pasted node's RootNodeId, so this runs only after the node has been
            // attached.
            SplitsLayoutTree tree = _trees.Find(
                (t) => t.rootNode.ID == reparentedLayoutNode.RootNodeId);

            ClearTreeRealPositions(reparentedLayoutNode.RootNodeId);
            tree.UpdateLayout(layoutSettings);
            if (!newParent.IsInsideFoldedNode())
            {
                RebuildNodeVisuals(newParent);
            }
            UpdateTreePositions(tree.rootNode.ID);
            return reparentedLayoutNode;
        }

        /// <summary>
        /// Removes the subtree's visuals, repairs its link records and recreates the visuals. For a
        /// non-root it also refreshes the link drawn from its parent.
        /// </summary>
        private void RebuildNodeVisuals(LayoutNode node)
        {
            DeleteLayoutVisualsRecursively(node);
            ReapplyAllLinksRecursively(node);
            CreateLayoutVisualsRecursively(node);
            if (!node.IsRoot)
            {
                _visualsManager.UpdateLink(node.Parent, node);
            }
        }

        /// <summary>
        /// Searches every node of every tree, in tree order, for case-insensitive literal
        /// occurrences of key. Regex.Escape makes characters such as '.' match only themselves, so
        /// "a.b" finds "A.B" but not "axb". Each node with at least one match yields one result
        /// holding all its matches. A null key is replaced by an empty string before escaping.
        /// </summary>
        public NodeSearchResult[] FindNodes(string key)
        {
            Regex searchExpression =
                new Regex(string.Format("({0})", Regex.Escape(key ?? string.Empty)), RegexOptions.IgnoreCase);

            List<NodeSearchResult> foundResults = new List<NodeSearchResult>();

            foreach (var mmTree in _trees)
            {
                foreach (var node in mmTree.rootNode)
                {
                    var matchCollection = searchExpression.Matches(node.Text);
                    if (matchCollection.Count > 0)
                    {
                        var matchArray = new NodeSearchMatch[matchCollection.Count];
                        for (int i = 0; i < matchCollection.Count; i++)
                        {
                            matchArray[i] = new NodeSearchMatch(matchCollection[i]);
                        }
                        var result = new NodeSearchResult()
                        {
                            NodeId = node.ID,
                            Matches = matchArray,
                        };
                        foundResults.Add(result);
                    }
                }
            }
            return foundResults.ToArray();
        }

        /// <summary>
        /// Index of the tree whose root has this ID, or -1 when no tree matches.
        /// </summary>
        public int GetRootNodeIndex(string nodeId)
        {
            return _trees.FindIndex((tree) => tree.rootNode.ID == nodeId);
        }

        /// <summary>
        /// Yields each tree's root lazily, in list order. Changing _trees while a caller is still
        /// enumerating makes the list enumerator throw.
        /// </summary>
        public IEnumerable<LayoutNode> RootNodes
        {
            get
            {
                foreach (var tree in _trees)
                {
                    yield return tree.rootNode;
                }
            }
        }
        #endregion
    }

}
