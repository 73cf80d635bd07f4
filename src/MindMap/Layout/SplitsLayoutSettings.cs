/*
 * Holds the serialized layout parameters and answers lookups for per-direction branch settings and
 * for the two-way mapping between a node's position string and a branch direction. Each lookup
 * builds its dictionary from the serialized arrays on first use and reuses it afterwards, so array
 * edits made after the first lookup are not seen.
 */
using System;
using System.Collections.Generic;
using Scripts.MindMap.Data;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    [Serializable]
    public class SplitsLayoutSettings
    {
        public float nodeSize;
        public float distanceBetweenNodes;
        public float distanceBetweenNodesInSplits;
        public float distanceBetweenSplits;
        public float maxTreeScale;

        /// <summary>
        /// Number of times RootLayoutNode repeats BranchDirectionsOrder when creating splits; the
        /// editor slider limits it to 1 through 5.
        /// </summary>
        [Range(1, 5)]
        public int splitsNumber;
        public SplitsLayoutBranchSetttings[] branchesSettings;

        [Serializable]
        public class PositionToLayoutBranchDirection
        {
            public string nodePositionValue;
            public LayoutBranchDirection branchDirection;
        }

        [SerializeField] private PositionToLayoutBranchDirection[] positionToBranchDirectionSettings;
        /// <summary>
        /// Order of splits within each round at the root, which also decides ties when the
        /// least-filled direction is picked.
        /// </summary>
        public LayoutBranchDirection[] BranchDirectionsOrder;
        
        private Dictionary<LayoutBranchDirection, SplitsLayoutBranchSetttings> branchesSettingsByDirection;
        private Dictionary<string, LayoutBranchDirection> nodePositionToBranchDirection;
        private Dictionary<LayoutBranchDirection, string> branchDirectionToNodePosition;

        public SplitsLayoutBranchSetttings GetBranchSetttings(LayoutBranchDirection direction)
        {
            CheckBranchSettings();
            return branchesSettingsByDirection[direction];
        }

        /// <summary>
        /// Looks up the lower-cased position string; keys are stored as configured, so values must
        /// be written in lower case to match. An unknown string yields the enum's default value.
        /// </summary>
        public LayoutBranchDirection GetNodeDirection(Node node)
        {
            CheckNodeDirectionSettings();
            LayoutBranchDirection direction;
            nodePositionToBranchDirection.TryGetValue(node.Position.ToLower(), out direction);
            return direction;
        }

        /// <summary>
        /// Returns null for a direction that no entry maps to.
        /// </summary>
        public string GetNodePosition(LayoutBranchDirection branchDirection)
        {
            CheckBranchDirectionToNodePositionSettings();
            string position;
            branchDirectionToNodePosition.TryGetValue(branchDirection, out position);
            return position;
        }

        /// <summary>
        /// Throws when two entries share a direction, because Add rejects duplicate keys.
        /// </summary>
        private void CheckBranchSettings()
        {
            if (branchesSettingsByDirection == null)
            {
                branchesSettingsByDirection = new Dictionary<LayoutBranchDirection, SplitsLayoutBranchSetttings>();
                foreach (var setting in branchesSettings)
                {
                    branchesSettingsByDirection.Add(setting.BranchDirection, setting);
                }
            }
        }

        /// <summary>
        /// Indexer assignment lets a later entry with the same position string replace an earlier
        /// one.
        /// </summary>
        private void CheckNodeDirectionSettings()
        {
            if (nodePositionToBranchDirection == null)
            {
                nodePositionToBranchDirection = new Dictionary<string, LayoutBranchDirection>();
                foreach (PositionToLayoutBranchDirection positionToDirection in positionToBranchDirectionSettings)
                {
                    nodePositionToBranchDirection[positionToDirection.nodePositionValue] = positionToDirection.branchDirection;
                }
            }
        }

        /// <summary>
        /// When several positions map to one direction, the last entry's position wins, so the two
        /// maps need not be inverses of each other.
        /// </summary>
        private void CheckBranchDirectionToNodePositionSettings()
        {
            if (branchDirectionToNodePosition == null)
            {
                branchDirectionToNodePosition = new Dictionary<LayoutBranchDirection, string>();
                foreach (PositionToLayoutBranchDirection positionToDirection in positionToBranchDirectionSettings)
                {
                    branchDirectionToNodePosition[positionToDirection.branchDirection] = positionToDirection.nodePositionValue;
                }
            }
        }
    }
}
