/*
 * Finds which node label in front of this object should scroll and drives its scrolling. While
 * enabled, SelectNodes repeatedly sweeps a capsule along the object's forward axis and picks the
 * nearest hit node whose label CanScroll. It moves the selected state onto that node through
 * NodeStatesManager and restarts ScrollItems, which scrolls the chosen label frame by frame with
 * pauses before and after each pass. Disable stops both coroutines and removes the state from the
 * last chosen node.
 */
using System.Collections;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeLabelScroller : CachedBehaviour
    {
        [SerializeField]
        private float _findNodeRepeatTime;
        [SerializeField]
        private LayoutNodeStateType _selectedNodeState;
        [SerializeField]
        private float _raycastDistance;
        [SerializeField]
        private float _raycastSize;
        [SerializeField]
        private LayerMask _layerMask;

        [Tooltip("When text position is reset, scrolling will be delayed for specified amount of seconds.")]
        [SerializeField]
        private float _delayBeforeScrollingStarts;
        [Tooltip("After the scrolling ends, text will freeze for specified amount of seconds.")]
        [SerializeField]
        private float _delayBetweenScrollingIterations;

        private Coroutine _selectorCoroutine;
        private Coroutine _scrollerCoroutine;
        private MindMapLayoutManager _mindMapLayoutManager;
        private string _scrollingNodeId;
        private NodeStatesManager _nodeStatesManager;
        /// <summary>
        /// Fixed buffer for the non-allocating overlap query; hits beyond 100 colliders are
        /// dropped.
        /// </summary>
        private readonly Collider[] _raycastResults = new Collider[100];
        
        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
        }

        /// <summary>
        /// Restarts the selection loop rather than stacking a second one when called twice.
        /// </summary>
        public void Enable()
        {
            if (_selectorCoroutine != null)
            {
                StopCoroutine(_selectorCoroutine);
            }

            _selectorCoroutine = StartCoroutine(SelectNodes());
        }

        public void Disable()
        {
            if (_selectorCoroutine != null)
            {
                StopCoroutine(_selectorCoroutine);
                _selectorCoroutine = null;
            }

            if (_scrollerCoroutine != null)
            {
                StopCoroutine(_scrollerCoroutine);
                _scrollerCoroutine = null;
            }

            // Graphics are refreshed after removing the state so the node's look matches it; a
            // node already gone from the layout is skipped.
            if (!string.IsNullOrEmpty(_scrollingNodeId))
            {
                _nodeStatesManager.RemoveState(_scrollingNodeId, _selectedNodeState);
                var node = _mindMapLayoutManager.GetNode(_scrollingNodeId);
                if (node != null)
                {
                    _mindMapLayoutManager.UpdateNodeGrpahics(node);
                }
            }

            _scrollingNodeId = null;
        }

        private IEnumerator SelectNodes()
        {
            while (true)
            {
                // The capsule runs from this object's position to _raycastDistance along its
                // forward, with radius _raycastSize, limited to _layerMask.
                Vector3 startPoint = CachedTransform.position;
                Vector3 endPoint = startPoint + CachedTransform.forward * _raycastDistance;
                int resultsNumber =
                    Physics.OverlapCapsuleNonAlloc(startPoint, endPoint, _raycastSize, _raycastResults, _layerMask);
                NodeCore scrollingNode = null;
                float scrollingNodeDistance = 0f;

                for (int i = 0; i < resultsNumber; i++)
                {
                    NodeCore nodeCore = _raycastResults[i].gameObject.GetComponent<NodeCore>();
                    // Colliders without a NodeCore, nodes without a label, and labels that cannot
                    // scroll are ignored.
                    if (ReferenceEquals(nodeCore, null) || !_mindMapLayoutManager.TryGetNodeLabel(nodeCore.Node.ID, out NodeLabel nodeLabel) ||
                        !nodeLabel.CanScroll)
                    {
                        continue;
                    }

                    // Keeps the hit whose node position is closest to the capsule start. Example:
                    // candidates at 3 and 1.5 units end with the 1.5-unit node chosen, whatever
                    // the hit order.
                    if (ReferenceEquals(scrollingNode, null))
                    {
                        scrollingNode = nodeCore;
                        scrollingNodeDistance = Vector3.Distance(scrollingNode.CachedTransform.position, startPoint);
                    }
                    else
                    {
                        float distance = Vector3.Distance(nodeCore.CachedTransform.position, startPoint);
                        if (distance < scrollingNodeDistance)
                        {
                            scrollingNodeDistance = distance;
                            scrollingNode = nodeCore;
                        }
                    }
                }

                // A change is only made when a scrollable node is found and differs from the
                // current one; when nothing is found, the current node keeps the state and keeps
                // scrolling.
                bool isNewNodeAdded = scrollingNode.NotNull() && scrollingNode.Node.ID != _scrollingNodeId;
                if (isNewNodeAdded && !string.IsNullOrEmpty(_scrollingNodeId))
                {
                    _nodeStatesManager.RemoveState(_scrollingNodeId, _selectedNodeState);
                    var node = _mindMapLayoutManager.GetNode(_scrollingNodeId);
                    if (node != null)
                    {
                        _mindMapLayoutManager.UpdateNodeGrpahics(node);
                    }

                    _scrollingNodeId = null;
                }

                if (isNewNodeAdded)
                {
                    _scrollingNodeId = scrollingNode.Node.ID;
                    // The previous node's state was removed just above, so this scroller marks at
                    // most one node at a time.
                    _nodeStatesManager.SetState(_scrollingNodeId, _selectedNodeState, -1f);
                    _mindMapLayoutManager.UpdateNodeGrpahics(scrollingNode.Node);
                    if (_scrollerCoroutine != null)
                    {
                        StopCoroutine(_scrollerCoroutine);
                    }

                    // Scrolling restarts from the initial delay for each newly chosen node.
                    _scrollerCoroutine = StartCoroutine(ScrollItems());
                }
                else if (string.IsNullOrEmpty(_scrollingNodeId))
                {
                    _scrollingNodeId = null;
                    if (_scrollerCoroutine != null)
                    {
                        StopCoroutine(_scrollerCoroutine);
                    }
                }

                yield return new WaitForSeconds(_findNodeRepeatTime);
            }
        }

        /// <summary>
        /// ScrollItems reads _scrollingNodeId each frame, so it follows whichever node SelectNodes
        /// last chose. A pass ends when Scroll returns false or the label no longer exists.
        /// </summary>
        private IEnumerator ScrollItems()
        {
            while (true)
            {
                yield return new WaitForSeconds(_delayBeforeScrollingStarts);

                bool isScrollingInProgress = true;
                while (isScrollingInProgress)
                {
                    isScrollingInProgress = _mindMapLayoutManager.TryGetNodeLabel(_scrollingNodeId, out NodeLabel nodeLabel) && nodeLabel.Scroller.Scroll(Time.deltaTime);
                    // Waiting for the end of frame spaces the calls one frame apart, matching the
                    // Time.deltaTime passed to Scroll.
                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForSeconds(_delayBetweenScrollingIterations);

                if (_mindMapLayoutManager.TryGetNodeLabel(_scrollingNodeId, out NodeLabel label))
                {
                    label.Scroller.ResetPosition();
                }
            }
        }
    }
}
