/*
 * Holds the serialized layout settings for one branch direction: the enum value that keys it,
 * vectors for the branch, node-spacing and split-spacing directions, and the directions checked
 * against this one for overlap.
 */
using System;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    [Serializable]
    public class SplitsLayoutBranchSetttings
    {
        /// <summary>
        /// Key for SplitsLayoutSettings.GetBranchSetttings; each entry needs a distinct value,
        /// since a duplicate makes building that lookup throw.
        /// </summary>
        public LayoutBranchDirection BranchDirection;
        [Tooltip("Direction relative to root node, used to build branch.")]
        public Vector3 branchDirection;
        [Tooltip("Direction relative to nodes in split, used to build some space between them.")]
        public Vector3 nodesSpacingDirection;
        [Tooltip("Direction relatve to split, used to build some space between splits.")]
        public Vector3 splitsSpacingDirection;
        [Tooltip("Branch direction of branches, that may intersect this branch.")]
        public LayoutBranchDirection[] borderingBranches;
    }
}
