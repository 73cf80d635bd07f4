/*
 * Keeps two indexes of node tags: NodeIdByTag maps a tag name to the set of node IDs carrying it,
 * and Tags maps the name to a NodeTag whose ReferencesCount counts the registered nodes.
 * RegisterAllTags and RegisterTag add a node and raise the count once per node and tag, while
 * RemoveAllTags undoes this for one node and drops a NodeTag when its count reaches zero.
 * DeleteTag and Clear drop entries from both indexes outright, whatever their counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// TagsManager stores and serves tags information.
    /// </summary>
    public class TagsManager : MonoBehaviour, IService
    {
        public Type ServiceType => GetType();

        public readonly Dictionary<string, HashSet<string>> NodeIdByTag = new Dictionary<string, HashSet<string>>();
        public readonly Dictionary<string, NodeTag> Tags = new Dictionary<string, NodeTag>();


        public void DeleteTag(NodeTag tag)
        {
            Tags.Remove(tag.Name);
            NodeIdByTag.Remove(tag.Name);
        }

        public HashSet<string> GetNodeIds(HashSet<string> tags)
        {
            var nodeIds = new HashSet<string>();
            foreach (var tagName in tags)
            {
                // Gives the union over all tags; a tag with no nodes returns null from the
                // single-tag overload and is skipped.
                var tagNodeIds = GetNodeIds(tagName);
                if (tagNodeIds != null)
                {
                    nodeIds.UnionWith(tagNodeIds);
                }
            }

            return nodeIds;
        }

        /// <summary>
        /// Returns null, not an empty set, for a tag that was never registered or was removed by
        /// DeleteTag or Clear.
        /// </summary>
        public HashSet<string> GetNodeIds(string tagName)
        {
            NodeIdByTag.TryGetValue(tagName, out HashSet<string> nodeIds);
            return nodeIds;
        }
        
        /// <summary>
        /// Invoke when a node is deleted.
        /// </summary>
        public void RemoveAllTags(LayoutNode node)
        {
            if (node.Tags.Count == 0)
            {
                return;
            }
        
            // Iterates the node's own tag list, so only tags this node carries are touched.
            foreach (var tagName in node.Tags)
            {
                if (NodeIdByTag.TryGetValue(tagName, out HashSet<string> nodeIds))
                {
                    nodeIds.Remove(node.ID);
                }

                // A tag already removed by DeleteTag is missing here and is skipped without a
                // count change.
                if (Tags.TryGetValue(tagName, out NodeTag tag))
                {
                    tag.ReferencesCount--;
                    if (tag.ReferencesCount == 0)
                    {
                        Tags.Remove(tag.Name);
                    }
                }
            }
        }
        
        /// <summary>
        /// Invoke when a node is added.
        /// </summary>
        public void RegisterAllTags(LayoutNode node)
        {
            if (node.Tags.Count == 0)
            {
                return;
            }

            foreach (var tagName in node.Tags)
            {
                RegisterTag(node, tagName);
            }
        }
        
        public void RegisterTag(LayoutNode node, string tagName)
        {
            // The first node for a tag creates its set and is added straight away.
            if (!NodeIdByTag.TryGetValue(tagName, out var nodeIds))
            {
                nodeIds = new HashSet<string>();
                NodeIdByTag[tagName] = nodeIds;
                nodeIds.Add(node.ID);
            }
            else
            {
                // A repeated registration returns before the count step, so calling RegisterTag
                // twice for node A and tag "x" leaves ReferencesCount at 1.
                if (nodeIds.Contains(node.ID))
                {
                    return;
                }
                
                nodeIds.Add(node.ID);
            }

            // The NodeTag is created on first use with a count of zero, then raised to one below.
            if (!Tags.TryGetValue(tagName, out var tag))
            {
                tag = new NodeTag { Name = tagName };
                Tags.Add(tagName, tag);
            }
            tag.ReferencesCount++;
        }
        
        public void Clear()
        {
            Tags.Clear();
            NodeIdByTag.Clear();
        }
    }
}
