using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    /// <summary>
    /// A column of a node's children: they are stacked along the branch's nodes spacing direction,
    /// with distanceBetweenNodesInSplits between them, and centred on the split's position.
    /// </summary>
    public class LayoutSplit
    {
        public List<LayoutNode> Children = new List<LayoutNode>();
        public LayoutBranchDirection BranchDirection;
        public Vector3 Size;
        public Vector3 LocalLayoutPosition;

        private bool _isChildOfFolded;

        public LayoutSplit() { }

        /// <summary>
        /// The children are cloned too, so the copy never shares nodes with the source split.
        /// </summary>
        public LayoutSplit(LayoutSplit split)
        {
            BranchDirection = split.BranchDirection;
            Size = split.Size;
            LocalLayoutPosition = split.LocalLayoutPosition;
            _isChildOfFolded = split._isChildOfFolded;
            foreach (LayoutNode child in split.Children)
            {
                Children.Add(child.Clone());
            }
        }

        public int Count
        {
            get { return Children.Count; }
        }

        public void AddNode(LayoutNode node)
        {
            Children.Add(node);
        }

        /// <summary>
        /// Removes by ID, so a clone of a child removes the child itself.
        /// </summary>
        public int RemoveNode(LayoutNode node)
        {
            string id = node.ID;
            return Children.RemoveAll(child => child.ID == id);
        }

        public void SetBranchDirection(LayoutBranchDirection branchDirection)
        {
            BranchDirection = branchDirection;
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].SetBranchDirectionRecursively(branchDirection);
            }
        }

        /// <summary>
        /// Sums the children's extents along the nodes spacing axis and takes the largest extent
        /// along the branch and splits spacing axes. Inside a folded branch the size stays zero.
        /// </summary>
        public void RecalculateSize(SplitsLayoutSettings layoutSettings, bool isChildOfFolded)
        {
            var layoutSettingsPerBranch = layoutSettings.GetBranchSetttings(BranchDirection);
            _isChildOfFolded = isChildOfFolded;

            Size = Vector3.zero;
            for (int i = 0; i < Children.Count; i++)
            {
                LayoutNode child = Children[i];
                child.RecalculateSize(layoutSettings, isChildOfFolded);
                if (isChildOfFolded)
                {
                    continue;
                }

                var branchLength = Vector3.Max(Size.MultiplyAxis(layoutSettingsPerBranch.branchDirection).Abs(),
                    child.size.MultiplyAxis(layoutSettingsPerBranch.branchDirection).Abs());
                var splitsLayoutDirectionLength = Vector3.Max(Size.MultiplyAxis(layoutSettingsPerBranch.splitsSpacingDirection).Abs(),
                    child.size.MultiplyAxis(layoutSettingsPerBranch.splitsSpacingDirection).Abs());
                var nodesLayoutDirectionLength = Size.MultiplyAxis(layoutSettingsPerBranch.nodesSpacingDirection).Abs() +
                    child.size.MultiplyAxis(layoutSettingsPerBranch.nodesSpacingDirection).Abs();

                Size = branchLength + splitsLayoutDirectionLength + nodesLayoutDirectionLength;
            }

            if (!isChildOfFolded)
            {
                // Gaps only between children: three children get two gaps.
                Size += Mathf.Max(0, Children.Count - 1) * layoutSettings.distanceBetweenNodesInSplits *
                        layoutSettingsPerBranch.nodesSpacingDirection.Abs();
            }
        }

        /// <summary>
        /// Places the children relative to the split's LocalLayoutPosition, which the parent node
        /// sets first, then lets each child place its own children.
        /// </summary>
        public void RecalculateChildrenPositions(SplitsLayoutSettings layoutSettings)
        {
            var layoutSettingsPerBranch = layoutSettings.GetBranchSetttings(BranchDirection);
            Vector3 nodesSpacingDirection = layoutSettingsPerBranch.nodesSpacingDirection;
            float distanceBetweenNodes = _isChildOfFolded ? 0f : layoutSettings.distanceBetweenNodesInSplits;

            Vector3 position = -Size.MultiplyAxis(nodesSpacingDirection) / 2f;
            for (int i = 0; i < Children.Count; i++)
            {
                LayoutNode child = Children[i];
                Vector3 childSize = child.size.MultiplyAxis(nodesSpacingDirection);
                child.UnscaledLocalPosition = LocalLayoutPosition + position + childSize / 2f;
                position += childSize + nodesSpacingDirection * distanceBetweenNodes;

                child.RecalculateChildrenPositions(layoutSettings);
            }
        }
    }
}
