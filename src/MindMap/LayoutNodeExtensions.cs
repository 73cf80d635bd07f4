/*
 * Tree helpers for layout nodes: counting descendants, depth-first visits with optional pruning,
 * climbing to the root or to folded ancestors, and arrow-link checks by node id. Visits are
 * recursive and pre-order over Children, so call depth grows with tree depth.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;

namespace Scripts.MindMap
{
    public static class LayoutNodeExtensions
    {
        /// <summary>
        /// Counts every descendant through the splits, not the node itself; e.g. two children with
        /// three grandchildren between them give 5.
        /// </summary>
        public static int GetChildrenCount(this LayoutNode node)
        {
            int count = 0;
            foreach (LayoutSplit layoutSplit in node.Splits)
            {
                count += layoutSplit.Children.Count;
                foreach (LayoutNode child in layoutSplit.Children)
                {
                    count += child.GetChildrenCount();
                }
            }
            
            return count;
        }
        
        public static void ForEach(this LayoutNode node, Action<LayoutNode> action)
        {
            action.Invoke(node);
            foreach (var child in node.Children)
            {
                child.ForEach(action);
            }
        }
        
        /// <summary>
        /// The predicate is tested only on children, so the starting node is always visited and a
        /// rejected child's whole subtree is skipped.
        /// </summary>
        public static void ForEach(this LayoutNode node, Action<LayoutNode> action, Predicate<LayoutNode> shoudGoDeeper)
        {
            action.Invoke(node);
            foreach (var child in node.Children)
            {
                if (shoudGoDeeper.Invoke(child))
                {
                    child.ForEach(action, shoudGoDeeper);
                }
            }
        }

        /// <summary>
        /// A folded node is itself visited, but none of its descendants are.
        /// </summary>
        public static void ForEachUnfolded(this LayoutNode node, Action<LayoutNode> action)
        {
            action.Invoke(node);
            if (node.IsFolded)
            {
                return;
            }

            foreach (var child in node.Children)
            {
                child.ForEachUnfolded(action);
            }
        }

        /// <summary>
        /// Follows Parent links upward; a node with no parent is its own root.
        /// </summary>
        public static LayoutNode GetRoot(this LayoutNode node)
        {
            while (node.Parent != null)
            {
                node = node.Parent;
            }

            return node;
        }

        /// <summary>
        /// True when either node points an arrow at the other, found through this node's outgoing
        /// links or its incoming targets.
        /// </summary>
        public static bool IsLinkedWithArrow(this LayoutNode from, LayoutNode to)
        {
            return from.ArrowLinks.Find(link => link.Destination == to.ID) != null ||
                   from.ArrowTargets.Find(target => target.Source == to.ID) != null;
        }

        public static bool IsLinkedWithArrowTo(this LayoutNode from, LayoutNode to)
        {
            return from.ArrowLinks.Find(link => link.Destination == to.ID) != null;
        }

        /// <summary>
        /// Overwrites the result at each folded node while climbing, so it returns the folded node
        /// nearest the root, the node itself included, or null when none is folded.
        /// </summary>
        public static LayoutNode GetTopFoldedNode(this LayoutNode node)
        {
            LayoutNode foldedNode = null;
            while (node != null)
            {
                if (node.IsFolded)
                {
                    foldedNode = node;
                }

                node = node.Parent;
            }

            return foldedNode;
        }

        /// <summary>
        /// Checks only strict ancestors, so a folded node with no folded ancestor gives false.
        /// </summary>
        public static bool IsInsideFoldedNode(this LayoutNode node)
        {
            while (node.parent != null)
            {
                if (node.parent.IsFolded)
                {
                    return true;
                }

                node = node.Parent;
            }

            return false;
        }
    }
}
