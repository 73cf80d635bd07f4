/*
 * A node of the mind-map layout tree. It wraps a Node data object and keeps its children inside
 * LayoutSplit groups. Most properties read and write straight through to Data, while size, Depth,
 * RootNodeId, parent and the unscaled position are layout state held here. AddNode and InsertNode
 * stamp a new child with inherited depth, root id and, below the root, branch direction, split
 * count and color before placing it; InsertNode and DetachChild then deal all children out across
 * the splits again. RecalculateSize sizes a node from its splits, RecalculateChildrenPositions
 * places the splits and has them position their children, and ApplyTreeScale stretches offsets
 * along the branch axis. Enumerating a node yields the node itself and then every descendant.
 */
using System.Collections;
using Scripts.MindMap.Data;
using System.Collections.Generic;
using UnityEngine;
using Scripts.Utils;
using System;

namespace Scripts.MindMap.Layout
{
    public class LayoutNode : IEnumerable<LayoutNode>
    {
        /// <summary>
        /// Children live only inside these splits, with no separate child list, so Children,
        /// DirectChildren, HasChildren and enumeration all walk the splits.
        /// </summary>
        public List<LayoutSplit> Splits = new List<LayoutSplit>();

        /// <summary>
        /// Set by RecalculateChildrenSize. A leaf or folded node gets nodeSize on every axis, and a
        /// node inside a folded branch stays at zero.
        /// </summary>
        public Vector3 size;
        /// <summary>
        /// Set by FillNewChildNodeData and copied by FillWith; Parent exposes it read-only.
        /// </summary>
        public LayoutNode parent;
        public LayoutBranchDirection BranchDirection;

        public Node Data;
        public virtual Vector3 LocalPosition
        {
            get
            {
                // A RealLocalPosition, when set, overrides the computed LocalLayoutPosition.
                return RealLocalPosition != null ? RealLocalPosition.GetValueOrDefault() : LocalLayoutPosition;
            }
        }

        public LayoutNode() { }

        /// <summary>
        /// Origin for split placement in RecalculateSplitsPositions and the base for offsets in
        /// ApplyTreeScale.
        /// </summary>
        public UnityEngine.Vector3 UnscaledLocalPosition;

        public Vector3? RealLocalPosition { get; set; }

        public HashSet<string> Tags{get => Data.Tags;set=>Data.Tags=value;}
        public bool HasCustomPosition{get => Data.HasCustomPosition; set => Data.HasCustomPosition = value;}

        public LayoutNode(Node data) : this()
        {
            Data = data;
        }

        public LayoutNode(SplitsLayoutSettings layoutSettings, Node data)
            : this(data)
        {
            // BranchDirection still has its default value at this point, so the new splits get
            // that default direction.
            CreateSplits(layoutSettings.splitsNumber);
        }

        public LayoutNode(SplitsLayoutSettings layoutSettings, LayoutBranchDirection branchDirection, Node data)
            : this(data)
        {
            // Set before CreateSplits so that the new splits take this direction.
            BranchDirection = branchDirection;
            CreateSplits(layoutSettings.splitsNumber);
        }

        public LayoutNode(LayoutNode node) : this()
        {
            FillWith(node);
        }

        public virtual Vector3 LocalLayoutPosition
        {
            get { return Data.LocalLayoutPosition; }
            set { Data.LocalLayoutPosition = value; }
        }

        public Vector3 Rotation
        {
            get { return Data.Rotation; }
            set { Data.Rotation = value; }
        }

        public int Depth { get; set; }
        public int ColorId { get { return Data.ColorId; } set { Data.ColorId = value; } }
        public virtual string RootNodeId { get; set; }
        public virtual string ID { get { return Data.Id; } set { Data.Id = value; } }
        public string Text { get { return Data.Text; } set { Data.Text = value; } }
        public string Memo { get { return Data.Memo; } set { Data.Memo = value; } }
        public string Link { get { return Data.Link; } set { Data.Link = value; } }

        public bool IsFolded
        {
            get { return Data.IsFolded; }
            set { Data.IsFolded = value; }
        }

        /// <summary>
        /// Yields children split by split, so all of split 0 come first, unlike
        /// GetDirectChildrenSorted, which interleaves them.
        /// </summary>
        public IEnumerable<LayoutNode> Children
        {
            get
            {
                for (int i = 0; i < Splits.Count; i++)
                {
                    for (int j = 0; j < Splits[i].Children.Count; j++)
                    {
                        yield return Splits[i].Children[j];
                    }
                }
            }
        }

        public LayoutNode Parent
        {
            get
            {
                return parent;
            }
        }

        public bool HasLinkToNode
        {
            get
            {
                // Refers only to the node-to-node Link; web links are counted by HasHyperlink.
                return !string.IsNullOrEmpty(Data.Link);
            }
        }

        public virtual bool IsRoot
        {
            get
            {
                return false;
            }
        }

        public List<LinkTarget> LinkTargets
        {
            get { return Data.LinksTargets; }
            set { Data.LinksTargets = value; }
        }

        public List<string> Hyperlinks
        {
            get => Data.Hyperlinks;
            set => Data.Hyperlinks = value;
        }

        public bool HasHyperlink => Data.Hyperlinks != null && Data.Hyperlinks.Count > 0;

        public List<ArrowTarget> ArrowTargets
        {
            get { return Data.ArrowTargets; }
            set { Data.ArrowTargets = value; }
        }

        public List<ArrowLink> ArrowLinks
        {
            get { return Data.ArrowLinks; }
            set { Data.ArrowLinks = value; }
        }

        public bool HasChildren
        {
            get
            {
                for (int i = 0; i < Splits.Count; i++)
                {
                    if (Splits[i].Children.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public CroppedImageData ImageData
        {
            get { return Data.ImageData; }
            set { Data.ImageData = value; }
        }

        public int CustomColorId
        {
            get { return Data.CustomColorId; }
            set { Data.CustomColorId = value; }
        }

        public bool ShouldChildrenInheritCustomColor
        {
            get { return Data.ShouldChildrenInheritCustomColor; }
            set { Data.ShouldChildrenInheritCustomColor = value; }
        }

        /// <summary>
        /// Removes the child from the first split that holds it, then rebalances the remaining
        /// children. The detached node keeps its own parent, depth and root id.
        /// </summary>
        public void DetachChild(LayoutNode child)
        {   
            var nodeToDetach = child;

            for (int i = 0; i < Splits.Count; i++)
            {
                int count = Splits[i].RemoveNode(nodeToDetach);
                if (count > 0)
                {
                    // found and deleted, no further action needed
                    break;
                }
            }

            // Reading the children interleaved and refilling the least-filled split evens out the
            // splits; for example, [A,C,E] and [B] are read as A, B, C, E and become [A,C] and
            // [B,E].
            var childrenSorted = GetDirectChildrenSorted();
            ReattachChildren(childrenSorted);
        }

        /// <summary>
        /// Clears every split, then gives each child to the least-filled split, taking the first
        /// split on ties. This deals children out in turn, so five children over two splits land as
        /// 0, 2, 4 and 1, 3.
        /// </summary>
        protected virtual void ReattachChildren(List<LayoutNode> children)
        {
            foreach (var split in Splits)
            {
                split.Children.Clear();
            }

            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];
                var split = SelectSplitToAddNode(child);
                split.AddNode(child);
            }
        }

        public virtual LayoutNode Clone()
        {
            // Copies through FillWith. The clone keeps the source's parent reference, but that
            // parent does not list the clone among its children.
            return new LayoutNode(this);
        }

        public LayoutNode GetChild(string id)
        {
            for (int i = 0; i < Splits.Count; i++)
            {
                // Searches direct children only and returns null when no split holds the id.
                var child = Splits[i].Children.Find(n => n.ID == id);
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        public IEnumerable<LayoutNode> DirectChildren
        {
            get
            {
                for (int i = 0; i < Splits.Count; i++)
                {
                    var split = Splits[i];
                    foreach (var child in split.Children)
                    {
                        yield return child;
                    }
                }
            }
        }

        public void FillWith(LayoutNode node)
        {
            Data = new Node(node.Data);
            BranchDirection = node.BranchDirection;
            Depth = node.Depth;
            size = node.size;
            parent = node.parent;
            UnscaledLocalPosition = node.UnscaledLocalPosition;
            ColorId = node.ColorId;
            LocalLayoutPosition = node.LocalLayoutPosition;
            HasCustomPosition=node.HasCustomPosition;
            RootNodeId = node.RootNodeId;
            RealLocalPosition = node.RealLocalPosition;
            ShouldChildrenInheritCustomColor = node.ShouldChildrenInheritCustomColor;

            // The splits are rebuilt from copies, which clone the children. The cloned children are
            // then re-parented to this node; the source node's children keep their parent.
            Splits.Clear();
            foreach (var split in node.Splits)
            {
                Splits.Add(new LayoutSplit(split));
            }

            foreach (var child in DirectChildren) 
            {
                child.parent = this;
            }
        }

        /// <summary>
        /// Stamps the child with inherited data, then appends it to the least-filled split. Unlike
        /// InsertNode, this does not move the existing children.
        /// </summary>
        public void AddNode(LayoutNode node)
        {
            FillNewChildNodeData(node);

            var split = SelectSplitToAddNode(node);
            split.AddNode(node);
        }

        protected virtual void FillNewChildNodeData(LayoutNode node)
        {
            // Children of the root keep their own branch direction, splits and color; only nodes
            // further down take them from their parent.
            if (!IsRoot)
            {
                node.SetBranchDirectionRecursively(BranchDirection);
                // CreateSplits only adds missing splits, so a child that already has more splits
                // keeps them.
                node.CreateSplits(Splits.Count);

                node.SetColorIdRecursively(ColorId);
            }

            node.parent = this;

            node.SetDepthRecursively(Depth + 1);

            // The root's own ID becomes the root id of everything below it, and deeper levels pass
            // that id on unchanged.
            node.SetRootNodeIdRecursively(IsRoot ? ID : RootNodeId);

            // A CustomColorId of -1 means no custom color. A set custom color is pushed down only
            // when it is marked to be inherited.
            if (CustomColorId != -1 && ShouldChildrenInheritCustomColor)
            {
                node.InheritCustomColorIdRecursively(CustomColorId);
            }
        }

        /// <summary>
        /// index counts positions in the interleaved order from GetDirectChildrenSorted, and an
        /// index at or past the count appends. All children are then dealt out again, so existing
        /// children can move to another split.
        /// </summary>
        public virtual void InsertNode(LayoutNode node, int index)
        {
            FillNewChildNodeData(node);

            var childrenList = GetDirectChildrenSorted();
            
            if (childrenList.Count > index)
            {
                childrenList.Insert(index, node);
            }
            else
            {
                childrenList.Add(node);
            }
            
            ReattachChildren(childrenList);
        }

        public void SetBranchDirectionRecursively(LayoutBranchDirection branchDirection)
        {
            BranchDirection = branchDirection;
            foreach (var split in Splits)
            {
                split.SetBranchDirection(branchDirection);
            }
        }

        /// <summary>
        /// Each level adds one, so a root at 0 gives its children 1 and its grandchildren 2.
        /// </summary>
        public void SetDepthRecursively(int depth)
        {
            Depth = depth;
            var iter = DirectChildren.GetEnumerator();
            while (iter.MoveNext())
            {
                iter.Current.SetDepthRecursively(depth + 1);
            }
        }

        public void SetRootNodeIdRecursively(string rootId)
        {
            RootNodeId = rootId;
            var iter = DirectChildren.GetEnumerator();
            while (iter.MoveNext())
            {
                iter.Current.SetRootNodeIdRecursively(rootId);
            }
        }

        public void SetColorIdRecursively(int colorId)
        {
            ColorId = colorId;
            var iter = DirectChildren.GetEnumerator();
            while (iter.MoveNext())
            {
                iter.Current.SetColorIdRecursively(colorId);
            }
        }

        /// <summary>
        /// Enumeration covers this node and all its descendants, so the whole subtree moves by the
        /// same offset. Only this node is marked as custom, which makes ApplyTreeScale skip it.
        /// </summary>
        public virtual void SetCustomLocalLayoutPosition(Vector3 localPosition)
        {
            var shift = localPosition - LocalLayoutPosition;

            HasCustomPosition = true;
            foreach (var node in this)
            {
                node.LocalLayoutPosition += shift;
            }
        }

        /// <summary>
        /// Fills in the custom color down the subtree. The walk stops at a node that already passes
        /// its own custom color down, and continues past a node whose custom color is not passed
        /// down, leaving that node's color as it is.
        /// </summary>
        private void InheritCustomColorIdRecursively(int colorId)
        {
            // color not inherited, inherit and propagate to children
            if (CustomColorId == -1)
            {
                CustomColorId = colorId;
                ShouldChildrenInheritCustomColor = true;
            }
            // own color already passed down to children, keep it
            else if (ShouldChildrenInheritCustomColor)
            {
                return;
            }

            var iter = DirectChildren.GetEnumerator();
            while (iter.MoveNext())
            {
                iter.Current.InheritCustomColorIdRecursively(colorId);
            }
        }

        public void RecalculateSize(SplitsLayoutSettings layoutSettings, bool isChildOfFolded)
        {
            // Splits without children are left out, so a childless node is sized as a leaf.
            var splitsWithChildren = Splits.FindAll(SplitWithChildrenPredicate);
            RecalculateChildrenSize(splitsWithChildren, isChildOfFolded, layoutSettings);
        }

        public virtual void RecalculateChildrenPositions(SplitsLayoutSettings layoutSettings)
        {
            var splitsWithChildren = Splits.FindAll(SplitWithChildrenPredicate);
            // A node without children has nothing to position.
            if (splitsWithChildren.Count == 0)
            {
                return;
            }

            RecalculateSplitsPositions(splitsWithChildren, layoutSettings);
        }

        /// <summary>
        /// Runs action on descendants at exactly the given depth, relying on each child being one
        /// level deeper than its parent; a depth at or above this node's visits nothing. From a
        /// node at depth 1 with a depth of 3, only grandchildren are visited.
        /// </summary>
        public void ForeachNodeInDepth(int depth, Action<LayoutNode> action)
        {
            if (depth <= Depth)
            {
                return;
            }
            for (int s = 0; s < Splits.Count; s++)
            {
                var split = Splits[s];
                for (int i = 0; i < split.Children.Count; i++)
                {
                    var child = split.Children[i];
                    if (child.Depth == depth)
                    {
                        action(child);
                    }
                    else
                    {
                        child.ForeachNodeInDepth(depth, action);
                    }
                }
            }
        }

        public void ApplyTreeScale(float treeScale, SplitsLayoutSettings layoutSettings)
        {
            // The root and nodes with a custom position keep their current position.
            if (!HasCustomPosition && !IsRoot)
            {
                var layoutSettingsPerBranch = layoutSettings.GetBranchSetttings(BranchDirection);
                // Only the part of this offset along the branch axis is stretched. A treeScale of
                // 1.5 adds half of that part, and Mathf.Max makes scales of 1 or below add
                // nothing.
                var localPositionOffset = UnscaledLocalPosition - parent.UnscaledLocalPosition;
                // Children of the root are placed from the origin rather than from the root's
                // layout position.
                var parentPosition = parent.IsRoot ? Vector3.zero : parent.LocalLayoutPosition;

                LocalLayoutPosition = parentPosition + localPositionOffset +
                    localPositionOffset.MultiplyAxis(layoutSettingsPerBranch.branchDirection.Abs()) * Mathf.Max(0, treeScale - 1);
            }
        }

        /// <summary>
        /// Starts at minus half this node's size along the split-spacing axis, moved
        /// distanceBetweenNodes along the branch, then lays the splits side by side with
        /// distanceBetweenSplits between them, each centered in its own extent. A node size of 10
        /// with two splits of 4 and a gap of 2 gives centers at -3 and 3.
        /// </summary>
        protected void RecalculateSplitsPositions(List<LayoutSplit> splits, SplitsLayoutSettings layoutSettings)
        {
            // Every split is placed using the first split's branch settings.
            var layoutSettingsPerBranch = layoutSettings.GetBranchSetttings(splits[0].BranchDirection);
            Vector3 offsetAlongDirection = size.MultiplyAxis(layoutSettingsPerBranch.splitsSpacingDirection);
            Vector3 initialPosition = -offsetAlongDirection / 2f +
                layoutSettings.distanceBetweenNodes * layoutSettingsPerBranch.branchDirection;

            for (int i = 0; i < splits.Count; i++)
            {
                var split = splits[i];
                Vector3 splitSize = split.Size.MultiplyAxis(layoutSettingsPerBranch.splitsSpacingDirection);
                Vector3 nodeDeltaPosition = initialPosition + splitSize / 2;

                split.LocalLayoutPosition = UnscaledLocalPosition + nodeDeltaPosition;
                initialPosition += splitSize + layoutSettingsPerBranch.splitsSpacingDirection * layoutSettings.distanceBetweenSplits;
            }

            // All splits are placed first, and only then does each split position its own
            // children.
            for (int i = 0; i < splits.Count; i++)
            {
                splits[i].RecalculateChildrenPositions(layoutSettings);
            }
        }

        protected void RecalculateChildrenSize(List<LayoutSplit> splits, bool isChildOfFolded, SplitsLayoutSettings layoutSettings)
        {
            var layoutSettingsPerBranch = layoutSettings.GetBranchSetttings(BranchDirection);

            size = Vector3.zero;
            for (int i = 0; i < splits.Count; i++)
            {
                LayoutSplit split = splits[i];
                split.RecalculateSize(layoutSettings, isChildOfFolded || IsFolded);

                var childrenSize = size.MultiplyAxis(layoutSettingsPerBranch.branchDirection).Abs();
                var splitSize = split.Size.MultiplyAxis(layoutSettingsPerBranch.branchDirection).Abs();

                var childrenLayoutDirectionLentgh = size.MultiplyAxis(layoutSettingsPerBranch.nodesSpacingDirection).Abs();
                var splitLayoutDirectionLength = split.Size.MultiplyAxis(layoutSettingsPerBranch.nodesSpacingDirection).Abs();

                var childrenSplitsLayoutDirectionLentgh = size.MultiplyAxis(layoutSettingsPerBranch.splitsSpacingDirection).Abs();
                var splitSplitsLayoutDirectionLengh = split.Size.MultiplyAxis(layoutSettingsPerBranch.splitsSpacingDirection).Abs();

                if (!isChildOfFolded)
                {
                    // On the branch axis and on the node-spacing axis the size takes the larger of
                    // the running total and this split. On the split-spacing axis the two extents
                    // add up, because splits stand side by side.
                    size = Vector3.Max(childrenSize, splitSize) +
                           Vector3.Max(childrenLayoutDirectionLentgh, splitLayoutDirectionLength) +
                           childrenSplitsLayoutDirectionLentgh +
                           splitSplitsLayoutDirectionLengh;
                }
            }

            if (!isChildOfFolded)
            {
                // Adds one gap for each pair of neighbouring splits, so three splits add two gaps.
                size += Mathf.Max(0, splits.Count - 1) * layoutSettings.distanceBetweenSplits * 
                        layoutSettingsPerBranch.splitsSpacingDirection.Abs();
            }

            if (splits.Count > 0 && !isChildOfFolded)
            {
                // Adds room for the gap between this node and its children along the branch.
                size += layoutSettingsPerBranch.branchDirection.Abs() * layoutSettings.distanceBetweenNodes;
            }

            if ((splits.Count == 0 || IsFolded) && !isChildOfFolded)
            {
                // A node with no visible splits (none, or folded) is a leaf and takes nodeSize on every axis; inside
                // a folded branch its size stays zero.
                size = Vector3.one * layoutSettings.nodeSize;
            }    
        }

        /// <summary>
        /// Takes the split with the fewest children, the earliest on ties. A node with no splits
        /// gets a new one in its own branch direction.
        /// </summary>
        protected virtual LayoutSplit SelectSplitToAddNode(LayoutNode node)
        {
            LayoutSplit selected = null;
            for (int i = 0; i < Splits.Count; i++)
            {
                var split = Splits[i];
                if (selected == null || split.Count < selected.Count)
                {
                    selected = split;
                }
            }
            if (selected == null)
            {
                selected = new LayoutSplit();
                selected.BranchDirection = BranchDirection;
                Splits.Add(selected);
            }
            return selected;
        }

        protected void CreateSplits(int splitsNumber)
        {
            // Starts at the current count, so only missing splits are added and none are removed.
            for (int i = Splits.Count; i < splitsNumber; i++)
            {
                var split = new LayoutSplit();
                split.BranchDirection = BranchDirection;
                Splits.Add(split);
            }
        }

        private bool SplitWithChildrenPredicate(LayoutSplit split)
        {
            return split.Count > 0;
        }

        /// <summary>
        /// Reads the children interleaved by position: the first child of every split, then every
        /// second child, and so on, stopping at the first position no split reaches. Splits [A,C]
        /// and [B] give A, B, C.
        /// </summary>
        protected List<LayoutNode> GetDirectChildrenSorted()
        {
            List<LayoutNode> list = new List<LayoutNode>();
            bool found = true;
            int index = 0;
            while(found)
            {
                found = false;
                for (int i = 0; i < Splits.Count; i++)
                {
                    var split = Splits[i];
                    if (index < split.Children.Count)
                    {
                        var child = split.Children[index];
                        list.Add(child);
                        found = true;
                    }
                }
                index++;
            }
            return list;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Walks depth-first, parent before children: this node first, then the subtree of each
        /// child in split order.
        /// </summary>
        public IEnumerator<LayoutNode> GetEnumerator()
        {
            yield return this;

            for (int s = 0; s < Splits.Count; s++)
            {
                var split = Splits[s];
                for (int i = 0; i < split.Children.Count; i++)
                {
                    var node = split.Children[i];
                    foreach (var child in node)
                    {
                        yield return child;
                    }
                }
            }
        }
    }
}
