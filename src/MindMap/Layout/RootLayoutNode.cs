/*
 * Acts as the root of the layout tree: it owns splits tagged with branch directions and hands its
 * direct children out among them, keeping the directions and splits evenly filled. The first
 * constructor fills Splits by repeating BranchDirectionsOrder splitsNumber times. InsertNode
 * rebuilds split membership from scratch. For each child in sorted order it picks the least-filled
 * direction with GetLayoutBranchDirectionWithMinimalNodes, then the emptiest split of that
 * direction with SelectSplitToAddNode. Setting ID pushes the id down the tree, and the root always
 * reports the origin as its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scripts.MindMap.Data;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class RootLayoutNode : LayoutNode
    {
        #region Initialization
        /// <summary>
        /// Builds splitsNumber rounds of splits with one split per entry of BranchDirectionsOrder
        /// in each round; e.g. splitsNumber 2 and order [A, B] gives splits A, B, A, B in that list
        /// order.
        /// </summary>
        public RootLayoutNode(Node data, SplitsLayoutSettings settings) : base(data)
        {
            for (int i = 0; i < settings.splitsNumber; i++)
            {
                foreach (LayoutBranchDirection branchDirection in settings.BranchDirectionsOrder)
                {
                    LayoutSplit newSplit = new LayoutSplit();
                    newSplit.BranchDirection = branchDirection;
                    Splits.Add(newSplit);
                }
            }
        }

        /// <summary>
        /// Used by Clone; the base copy constructor does the work and this constructor adds no
        /// splits of its own.
        /// </summary>
        public RootLayoutNode(LayoutNode node) : base(node)
        {
        }
        #endregion

        /// <summary>
        /// The root is pinned to the local origin whatever its stored layout position is.
        /// </summary>
        public override Vector3 LocalPosition
        {
            get { return Vector3.zero; }
        }

        /// <summary>
        /// Smallest color id not used by the root or any direct child, found by scanning ids in
        /// ascending order; e.g. ids 0, 0, 1, 3 give 2, and ids 1, 2 give 0 because the first id
        /// already jumps past the counter.
        /// </summary>
        public int NextColorId
        {
            get
            {
                int colorId = 0;
                List<LayoutNode> nodes = new List<LayoutNode>(DirectChildren);
                nodes.Add(this);
                nodes.Sort((lhs, rhs) => lhs.ColorId.CompareTo(rhs.ColorId));

                foreach (LayoutNode node in nodes)
                {
                    // A duplicate id falls below the counter and is skipped, so only a jump past the
                    // counter ends the scan.
                    if (node.ColorId - colorId > 0)
                    {
                        break;
                    }

                    if (node.ColorId == colorId)
                    {
                        colorId++;
                    }
                }

                return colorId;
            }
        }

        public override string ID
        {
            get { return base.ID; }
            // After the base stores the value, the stored id is passed to
            // SetRootNodeIdRecursively.
            set
            {
                base.ID = value;
                SetRootNodeIdRecursively(ID);
            }
        }

        /// <summary>
        /// For the root this is its own ID; assignments are ignored, so only setting ID changes it.
        /// </summary>
        public override string RootNodeId
        {
            get { return ID; }
            set { }
        }

        public override bool IsRoot
        {
            get { return true; }
        }

        public override LayoutNode Clone()
        {
            return new RootLayoutNode(this);
        }

        /// <summary>
        /// Among splits whose direction equals the node's, returns the one with the fewest
        /// children, keeping the earlier split on ties; returns null when no split has that
        /// direction.
        /// </summary>
        protected override LayoutSplit SelectSplitToAddNode(LayoutNode node)
        {
            LayoutSplit suitableSplitWithMinimalNodes = null;
            List<LayoutSplit> splitsWithCurrentBranchDirection =
                Splits.FindAll(s => s.BranchDirection == node.BranchDirection);
            foreach (LayoutSplit layoutSplit in splitsWithCurrentBranchDirection)
            {
                if (suitableSplitWithMinimalNodes == null || layoutSplit.Count < suitableSplitWithMinimalNodes.Count)
                {
                    suitableSplitWithMinimalNodes = layoutSplit;
                }
            }

            return suitableSplitWithMinimalNodes;
        }

        /// <summary>
        /// Lays out each configured direction on its own: BranchDirection is set to that direction
        /// before the size and position passes, and directions whose splits are all empty are
        /// skipped. The root's size is saved first and restored at the end, so these passes leave
        /// it unchanged. BranchDirection is left at the last configured direction.
        /// </summary>
        public override void RecalculateChildrenPositions(SplitsLayoutSettings layoutSettings)
        {
            Vector3 size = this.size;

            foreach (var branchesSetting in layoutSettings.branchesSettings)
            {
                var nonEmptySplits = Splits.FindAll(s => s.BranchDirection == branchesSetting.BranchDirection && s.Count > 0);
                BranchDirection = branchesSetting.BranchDirection;
                if (nonEmptySplits.Count > 0)
                {
                    RecalculateChildrenSize(nonEmptySplits, IsFolded, layoutSettings);
                    RecalculateSplitsPositions(nonEmptySplits, layoutSettings);
                }
            }

            this.size = size;
        }

        /// <summary>
        /// A new child of the root gets the currently least-filled direction, applied to its whole
        /// subtree.
        /// </summary>
        protected override void FillNewChildNodeData(LayoutNode node)
        {
            base.FillNewChildNodeData(node);
            node.SetBranchDirectionRecursively(GetLayoutBranchDirectionWithMinimalNodes());
        }

        /// <summary>
        /// Puts the node at index among the sorted existing children, or appends it when index is
        /// at or past the end. It then empties every split and redistributes all children in that
        /// order.
        /// </summary>
        public override void InsertNode(LayoutNode node, int index)
        {
            FillNewChildNodeData(node);

            List<LayoutNode> nodes = GetDirectChildrenSorted();
            if (nodes.Count > index)
            {
                nodes.Insert(index, node);
            }
            else
            {
                nodes.Add(node);
            }

            // Clearing first means no earlier direction or split choice survives; every child is
            // placed again below.
            foreach (LayoutSplit layoutSplit in Splits)
            {
                layoutSplit.Children.Clear();
            }

            foreach (LayoutNode nodeInList in nodes)
            {
                // Each child's direction comes from the counts filled so far in this loop. With
                // splits [L, R] and three children, the children go to L, R, L. The chosen
                // direction is taken from Splits, so SelectSplitToAddNode finds a split for it.
                nodeInList.SetBranchDirectionRecursively(GetLayoutBranchDirectionWithMinimalNodes());
                LayoutSplit suitableSplitWithMinimalNodes = SelectSplitToAddNode(nodeInList);
                suitableSplitWithMinimalNodes.AddNode(nodeInList);
            }
        }

        /// <summary>
        /// Needs at least one split, since it reads Splits[0]. It walks Splits in list order,
        /// adding up counts over each run of consecutive splits that share a direction, and starts
        /// from Splits[0]'s direction and count.
        /// </summary>
        private LayoutBranchDirection GetLayoutBranchDirectionWithMinimalNodes()
        {
            LayoutBranchDirection suitableBranchDirection = Splits[0].BranchDirection;
            int minimalDirectionChildCount = Splits[0].Count;

            LayoutBranchDirection currentDirection = suitableBranchDirection;
            int currentDirectionChildCount = minimalDirectionChildCount;
            for (int i = 1; i < Splits.Count; i++)
            {
                var split = Splits[i];
                if (split.BranchDirection == currentDirection)
                {
                    currentDirectionChildCount += split.Count;
                }
                else
                {
                    currentDirection = split.BranchDirection;
                    currentDirectionChildCount = split.Count;
                }

                // A run's total is compared only when the run ends, at the last split or before a
                // change of direction; the strict greater-than keeps the earlier direction on
                // ties.
                if (i + 1 >= Splits.Count || Splits[i + 1].BranchDirection != currentDirection)
                {
                    if (minimalDirectionChildCount > currentDirectionChildCount)
                    {
                        minimalDirectionChildCount = currentDirectionChildCount;
                        suitableBranchDirection = currentDirection;
                    }
                }
            }

            return suitableBranchDirection;
        }

        /// <summary>
        /// Marks the root as custom-placed and stores the layout position; LocalPosition still
        /// reports the origin.
        /// </summary>
        public override void SetCustomLocalLayoutPosition(Vector3 localPosition)
        {
            HasCustomPosition = true;
            LocalLayoutPosition = localPosition;
        }
    }
}
