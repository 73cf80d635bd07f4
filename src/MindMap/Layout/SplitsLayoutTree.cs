/*
 * Runs the layout pass over a tree of layout nodes and offers lookups over it. UpdateLayout sizes
 * the root, places its children, derives treeScale from overlaps between branch boxes, then
 * applies that scale to every node. The settings passed to UpdateLayout are kept for the bounds
 * methods, so GetBranchesBounds needs an UpdateLayout first. Overlap checks group nodes without
 * custom positions by depth and branch direction into axis-aligned boxes. Each box is then
 * compared with the boxes of its bordering directions.
 */
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class SplitsLayoutTree
    {
        public RootLayoutNode rootNode;
        private SplitsLayoutSettings _layoutSettings;
        /// <summary>
        /// Set by TryResolveConflictsByScalling: never above maxTreeScale, and at least 1 unless
        /// maxTreeScale is lower.
        /// </summary>
        [Tooltip("Scale applies only along branch direction.")]
        public float treeScale;
        
        public void UpdateLayout(SplitsLayoutSettings layoutSettings)
        {
            _layoutSettings = layoutSettings;
            rootNode.RecalculateSize(layoutSettings, false);
            rootNode.RecalculateChildrenPositions(layoutSettings);
            // Only the treeScale it stores is used here; the capped scale is applied whether or
            // not the cap was reached.
            TryResolveConflictsByScalling();
            
            foreach (LayoutNode node in rootNode)
            {
                node.ApplyTreeScale(treeScale, layoutSettings);
            }
        }

        public void SetRoot(RootLayoutNode node)
        {
            rootNode = node;
        }

        /// <summary>
        /// Walks the tree in the root's enumeration order and returns the first node with a
        /// matching id, or null.
        /// </summary>
        public LayoutNode GetNode(string id)
        {
            foreach (LayoutNode node in rootNode)
            {
                if (node.ID == id)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects bounds for the root, for each direct child's branch, and for every
        /// custom-positioned node met while enumerating each direct child.
        /// </summary>
        public List<NodeBranchBounds> GetBranchesBounds()
        {
            var bounds = new List<NodeBranchBounds>();
            bounds.Add(GetBounds(rootNode));
            foreach (LayoutNode directChild in rootNode.DirectChildren)
            {
                bounds.Add(GetBounds(directChild));
                foreach (LayoutNode node in directChild)
                {
                    if (!node.HasCustomPosition)
                    {
                        continue;
                    }

                    bounds.Add(GetBounds(node));
                }
            }

            return bounds;
        }

        /// <summary>
        /// Root bounds sit at the origin with only padding. Other nodes are offset along their
        /// branch vector by half their size from LocalPosition. Every axis is then padded by twice
        /// (distanceBetweenNodes + nodeSize); e.g. size (4, 2, 0), distance 1 and node size 0.5
        /// give (7, 5, 3).
        /// </summary>
        private NodeBranchBounds GetBounds(LayoutNode node)
        {
            var setting = _layoutSettings.GetBranchSetttings(node.BranchDirection);
            var boundsStruct = new NodeBranchBounds();
            boundsStruct.Size = node.IsRoot ? Vector3.zero : node.size;
            
            boundsStruct.LocalPosition = node.IsRoot
                ? Vector3.zero
                : node.LocalPosition + (boundsStruct.Size / 2f).MultiplyAxis(setting.branchDirection);
            boundsStruct.Size += Vector3.one * (_layoutSettings.distanceBetweenNodes + _layoutSettings.nodeSize) * 2f;
            boundsStruct.CreatePlanes();
            return boundsStruct;
        }

        /// <summary>
        /// Compares each depth's per-direction box with boxes of bordering directions at the same
        /// or a greater depth. For each intersecting pair it derives two candidate factors, one
        /// along the bordering branch vector and one along this branch's vector, each 1 plus the
        /// gap between facing box edges divided by the box center's length on that axis. The
        /// running scale starts at 1.
        /// </summary>
        private bool TryResolveConflictsByScalling()
        {
            float scale = 1f;
            Dictionary<int, Dictionary<LayoutBranchDirection, Bounds>> boundsByDepth = GetAllBoundsByDepth();

            // Dont check root
            for (int i = 1; i < boundsByDepth.Count; i++)
            {
                Dictionary<LayoutBranchDirection, Bounds> currentBoundsByBranch = boundsByDepth[i];
                // Starting j at i includes the same depth, so bordering branches on one level are
                // checked against each other.
                for (int j = i; j < boundsByDepth.Count; j++)
                {
                    Dictionary<LayoutBranchDirection, Bounds> checkingBoundsByBranch = boundsByDepth[j];
                    foreach (var boundsByBranch in currentBoundsByBranch)
                    {
                        var setting = _layoutSettings.GetBranchSetttings(boundsByBranch.Key);
                        Bounds nodeBounds = boundsByBranch.Value;
                        foreach (var borderingBranchDirection in setting.borderingBranches)
                        {
                            Bounds possibleBordering;
                            if (checkingBoundsByBranch.TryGetValue(borderingBranchDirection, out possibleBordering) && possibleBordering.Intersects(nodeBounds))
                            {
                                var plane = _layoutSettings.GetBranchSetttings(borderingBranchDirection);
                                var fromMin = nodeBounds.center.MultiplyAxis(plane.branchDirection.Abs())
                                              + nodeBounds.extents.MultiplyAxis(plane.branchDirection);

                                var toMax = possibleBordering.center.MultiplyAxis(plane.branchDirection.Abs())
                                            - possibleBordering.extents.MultiplyAxis(plane.branchDirection);
                                var toSize = possibleBordering.center.MultiplyAxis(plane.branchDirection.Abs());
                                var fromB = 1f + (toMax - fromMin).magnitude / toSize.magnitude;

                                var fromMax = nodeBounds.center.MultiplyAxis(setting.branchDirection.Abs())
                                              - nodeBounds.extents.MultiplyAxis(setting.branchDirection);

                                var toMin = possibleBordering.center.MultiplyAxis(setting.branchDirection.Abs())
                                            + possibleBordering.extents.MultiplyAxis(setting.branchDirection);
                                var fromSize = nodeBounds.center.MultiplyAxis(setting.branchDirection.Abs());
                                
                                float fromA = 1f + (toMin - fromMax).magnitude / fromSize.magnitude;

                                // A pair needs the smaller of its two factors, and the tree takes
                                // the largest need over all pairs.
                                scale = Mathf.Max(scale, Mathf.Min(fromB, fromA));
                            }
                        }
                    }
                }
            }

            // Caps the scale at maxTreeScale; the return is false when the needed scale went past
            // the cap.
            treeScale = scale <= _layoutSettings.maxTreeScale ? scale : _layoutSettings.maxTreeScale;
            return scale <= _layoutSettings.maxTreeScale;
        }

        /// <summary>
        /// Returns bounds of nodes for all nodes, excluding nodes with custom position and branches
        /// </summary>
        private Dictionary<int, Dictionary<LayoutBranchDirection, Bounds>> GetAllBoundsByDepth()
        {
            // Groups nodes by Depth and then by branch direction, growing one box per group from a
            // zero-size box at the first node's UnscaledLocalPosition. The predicate stops descent
            // into custom-positioned children, leaving out their whole subtrees; the root itself
            // is always visited.
            Dictionary<int, Dictionary<LayoutBranchDirection, Bounds>> boundsByDepth =
                new Dictionary<int, Dictionary<LayoutBranchDirection, Bounds>>();
            rootNode.ForEach(n =>
                {
                    var node = n;
                    Dictionary<LayoutBranchDirection, Bounds> boundsByBranchDirection;
                    if (!boundsByDepth.TryGetValue(node.Depth, out boundsByBranchDirection))
                    {
                        boundsByBranchDirection = new Dictionary<LayoutBranchDirection, Bounds>();
                        boundsByDepth[node.Depth] = boundsByBranchDirection;
                    }

                    Bounds bounds;
                    if (!boundsByBranchDirection.ContainsKey(node.BranchDirection))
                    {
                        bounds = new Bounds(node.UnscaledLocalPosition, Vector3.zero);
                        boundsByBranchDirection[node.BranchDirection] = bounds;
                    }

                    else
                    {
                        // Bounds is a struct, so the grown copy must be written back into the
                        // dictionary.
                        bounds = boundsByBranchDirection[node.BranchDirection];
                        bounds.Encapsulate(node.UnscaledLocalPosition);
                        boundsByBranchDirection[node.BranchDirection] = bounds;
                    }
                },
                n => !n.HasCustomPosition);

            // Each box grows in size by nodeSize + distanceBetweenNodes / 2 on every axis, with
            // the division done first; e.g. node size 1 and distance 2 add 2, which is 1 on each
            // side.
            foreach (var iterationBounds in boundsByDepth)
            {
                var boundsByBranch = iterationBounds.Value;
                foreach (SplitsLayoutBranchSetttings branchSetting in _layoutSettings.branchesSettings)
                {
                    Bounds bordersBounds;
                    if (boundsByBranch.TryGetValue(branchSetting.BranchDirection, out bordersBounds))
                    {
                        bordersBounds.Expand(_layoutSettings.nodeSize + _layoutSettings.distanceBetweenNodes / 2f);
                        boundsByBranch[branchSetting.BranchDirection] = bordersBounds;
                    }
                }
            }

            return boundsByDepth;
        }
    }
}
