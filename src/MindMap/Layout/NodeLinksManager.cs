/*
 * Keeps one NodeLink per from/to node pair, keyed by "fromId-toId", taken from a pool and colored
 * by the target's branch color or the filtered-out color. Pairs joined by an arrow get no line:
 * adding or updating them deletes any existing one. Each LateUpdate sizes every link from the
 * from-node's depth relative to the deepest node of its tree. That maximum depth is cached per
 * root id, and the entry is discarded whenever a link in that tree is added or removed.
 */
using System.Collections.Generic;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeLinksManager : MonoBehaviour
    {
        [SerializeField]
        private GameObjectPool linksPool;
        [SerializeField]
        private float _minLinkScale;
        [SerializeField]
        private float _maxLinkScale;
        [SerializeField]
        private float _linkScaleStep;

        private readonly Dictionary<string, NodeLink> _linksById = new Dictionary<string, NodeLink>();
        private readonly Dictionary<string, int> _maxDepthByRootId = new Dictionary<string, int>();
        private MindMapColors _mindMapColors;
        private NodeStatesManager _nodeStatesManager;

        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _mindMapColors = ServiceLocator.Resolve<MindMapColors>();
        }
        
        private NodeLink GetLink(string linkId)
        {
            _linksById.TryGetValue(linkId, out var link);
            return link;
        }

        public NodeLink AddLink(NodeCore from, NodeCore to)
        {
            if (from.Node.IsLinkedWithArrow(to.Node))
            {
                DeleteLink(from.Node.ID, to.Node.ID);
                return null;
            }

            string id = BuildLinkId(from.Node.ID, to.Node.ID);
            // An existing link for the same pair is reused, so calling AddLink again only
            // refreshes its ends and color.
            NodeLink link = GetLink(id) ?? linksPool.Borrow<NodeLink>();
            link.Setup(from, to);
            link.Color = GetLinkColor(to, from);
            _linksById[id] = link;
            _maxDepthByRootId.Remove(from.Node.RootNodeId);
            return link;
        }

        public void DeleteLink(string fromNodeId, string toNodeId)
        {
            string id = BuildLinkId(fromNodeId, toNodeId);
            if (_linksById.TryGetValue(id, out NodeLink link))
            {
                _maxDepthByRootId.Remove(link.FromCore.Node.RootNodeId);
                link.Clear();
                // A deleted link is only deactivated here; Clear hands everything back through
                // ReturnAll.
                link.gameObject.SetActive(false);
                _linksById.Remove(id);
            }
        }

        public void Clear()
        {
            foreach (var linkPair in _linksById)
            {
                linkPair.Value.Clear();
            }

            _linksById.Clear();
            linksPool.ReturnAll();
            _maxDepthByRootId.Clear();
        }

        public void LateUpdate()
        {
            foreach (var linkPair in _linksById)
            {
                NodeLink nodeLink = linkPair.Value;
                LayoutNode from = nodeLink.FromCore.Node;
                // The maximum depth is found once per tree by walking every node from the root,
                // then reused until a link change in that tree removes it.
                if (!_maxDepthByRootId.TryGetValue(from.RootNodeId, out int rootDepth))
                {
                    LayoutNode root = from.GetRoot();
                    foreach (LayoutNode node in root)
                    {
                        if (node.Depth > rootDepth)
                        {
                            rootDepth = node.Depth;
                        }
                    }

                    _maxDepthByRootId[root.ID] = rootDepth;
                }

                // Shallow trees shrink by _linkScaleStep per level; deeper trees spread the range
                // evenly over their depth. Example with min 0.5, max 1.5 and step 0.25: the
                // threshold is 4, so at depth 2 a tree 3 deep gives 1.0 and a tree 8 deep gives
                // 1.25; Clamp keeps results within the range.
                nodeLink.Scale = rootDepth >
                                 Mathf.FloorToInt((_maxLinkScale - _minLinkScale) / _linkScaleStep)
                    ? _maxLinkScale - from.Depth * (_maxLinkScale - _minLinkScale) / rootDepth
                    : _maxLinkScale - from.Depth * _linkScaleStep;
                nodeLink.Scale = Mathf.Clamp(nodeLink.Scale, _minLinkScale, _maxLinkScale);
                nodeLink.UpdateLink();
            }
        }

        /// <summary>
        /// Re-colors every link from current filter states and node colors; positions and widths
        /// are left to LateUpdate.
        /// </summary>
        public void UpdateAll()
        {
            foreach (NodeLink nodeLink in _linksById.Values)
            {
                nodeLink.Color = GetLinkColor(nodeLink.ToCore, nodeLink.FromCore);
            }
        }

        public void UpdateLink(NodeCore from, NodeCore to)
        {
            if (from.Node.IsLinkedWithArrow(to.Node))
            {
                DeleteLink(from.Node.ID, to.Node.ID);
                return;
            }

            string id = BuildLinkId(from.Node.ID, to.Node.ID);
            if (!_linksById.TryGetValue(id, out NodeLink link))
            {
                return;
            }

            link.FromCore = from;
            link.ToCore = to;
            link.Color = GetLinkColor(link.ToCore, link.FromCore);
        }

        /// <summary>
        /// Either end being filtered out wins; otherwise a custom color id other than -1 overrides
        /// the node's ColorId.
        /// </summary>
        private Color GetLinkColor(NodeCore to, NodeCore from)
        {
            return _nodeStatesManager.IsInState(to.Node.ID, LayoutNodeStateType.FilteredOut) ||
                   _nodeStatesManager.IsInState(from.Node.ID, LayoutNodeStateType.FilteredOut) ?
                _mindMapColors.FilteredOutNodeLinkColor : _mindMapColors.GetBranchColor(to.Node.CustomColorId != -1 ? to.Node.CustomColorId : to.Node.ColorId);
        }

        private string BuildLinkId(string fromId, string toId)
        {
            return $"{fromId}-{toId}";
        }
    }
}
