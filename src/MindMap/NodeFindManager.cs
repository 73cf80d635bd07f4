/*
 * Provides find-only navigation over mind map nodes. It searches node text through the layout
 * manager, highlights matches on node labels, and steps the camera from one result node to the
 * next with wraparound. FindNext searches again when the key changes, and also when a command,
 * undo or redo has flagged the map as changed; in that case it keeps the position. Selection is
 * tracked per node only, through _currentIndex, which is -1 when nothing is selected. Folded
 * ancestors are not opened, so a node without a label gets the find-target state but no
 * highlights.
 */
using System;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
    public class NodeFindManager : MonoBehaviour
    {
        /// <summary>
        /// Zero both before a search has run and when the search found nothing.
        /// </summary>
        public int FindResultsNumber
        {
            get { return _findResults != null ? _findResults.Length : 0; }
        }
        
        
        private NodeSearchResult[] _findResults;
        private int _currentIndex;
        /// <summary>
        /// Set by any executed, undone or redone command, so FindNext searches again with the same
        /// key.
        /// </summary>
        private bool _isMindMapChanged;
        private string _lastSearchKey;
        
        private MindMapLayoutManager _mindMapLayoutManager;
        private MindMapCameraAnimations _cameraAnimations;
        private MindMapCommander _mindMapCommander;
        private NodeStatesManager _nodeStatesManager;
        
        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _cameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
            _mindMapCommander =  ServiceLocator.Resolve<MindMapCommander>();

            _mindMapCommander.OnCommandExecutedAction += OnMindMapOnCommandExecuted;
            _mindMapCommander.OnCommandRedoAction += OnMindMapOnCommandExecuted;
            _mindMapCommander.OnCommandUndoAction += OnMindMapOnCommandExecuted;
        }
        
        protected void OnDestroy()
        {
            if (_mindMapCommander != null)
            {
                _mindMapCommander.OnCommandExecutedAction -= OnMindMapOnCommandExecuted;
                _mindMapCommander.OnCommandRedoAction -= OnMindMapOnCommandExecuted;
                _mindMapCommander.OnCommandUndoAction -= OnMindMapOnCommandExecuted;    
            }
        }

        /// <summary>
        /// Returns false only for a null or empty key, after clearing everything. Otherwise it
        /// returns true, even when nothing was found.
        /// </summary>
        public bool FindNext(string key)
        {
            if (!IsValidSearchKey(key))
            {
                Clear();
                return false;
            }

            if (ShouldRerunSearch(key))
            {
                Clear();
                Search(key);
            }
            else if(_isMindMapChanged)
            {
                // The position is kept after an edit. If it now points past fewer results, the
                // modulo in GoToNextResult brings it back into range: from 5 with 3 results, the
                // next step gives 0.
                ClearCurrentSelectedTextVisual();
                DisableVisuals();
                Search(key);
            }

            if (_findResults.Length > 0)
            {
                GoToNextResult();    
            }
            
            return true;
        }

        /// <summary>
        /// Steps to the next result whose node still exists in the layout, trying each result at
        /// most once.
        /// </summary>
        public void GoToNextResult()
        {
            if (_currentIndex != -1)
            {
                ClearCurrentSelectedTextVisual();
            }
            
            LayoutNode node = null;
            for (int i=0; i<_findResults.Length && node == null; i++)
            {
                // Example: with 3 results, from -1 the first step selects 0, and from 2 it wraps
                // to 0.
                _currentIndex++;
                _currentIndex %= _findResults.Length;
                
                node = _mindMapLayoutManager.GetNode(_findResults[_currentIndex].NodeId);
            }
            
            if (node != null)
            {
                NodeCore nodeCore = _mindMapLayoutManager.GetNodeCore(node.ID);
        
                if (nodeCore != null)
                {
                    _cameraAnimations.FocusOnNode(nodeCore.CachedTransform.position);
                    ApplyCurrentSelectedTextVisual();
                }
            }
        }

        public void Clear()
        {
            // The highlight is cleared before _currentIndex is reset, because it needs the index
            // to find the node.
            ClearCurrentSelectedTextVisual();

            _currentIndex = -1;
            _lastSearchKey = null;

            DisableVisuals();
            
            _findResults = null;
        }

        /// <summary>
        /// Redraws every match on the selected node's label and keeps its text static until
        /// ClearCurrentSelectedTextVisual releases it.
        /// </summary>
        private void ApplyCurrentSelectedTextVisual()
        {
            NodeSearchResult result = _findResults[_currentIndex];
            LayoutNode node = _mindMapLayoutManager.GetNode(result.NodeId);

            if (!_mindMapLayoutManager.TryGetNodeLabel(node, out NodeLabel nodeLabel))
            {
                return;
            }

            nodeLabel.RemoveAllEffects();

            int matchIndex = 0;
            foreach (var match in result.Matches)
            {
                nodeLabel.AddFindResultTextEffect(match.Index, match.Index + match.Length);
                matchIndex++;
            }

            nodeLabel.IsTextStatic = true;
            nodeLabel.Refresh();
        }

        private void ClearCurrentSelectedTextVisual()
        {
            // Stops early when nothing is selected or the index is past the results, for example
            // right after a search with fewer results.
            if (_findResults == null || _currentIndex == -1 || _currentIndex >= _findResults.Length)
            {
                return;
            }

            NodeSearchResult result = _findResults[_currentIndex];
            LayoutNode node = _mindMapLayoutManager.GetNode(result.NodeId);

            if (node == null)
            {
                return;
            }
            
            if (!_mindMapLayoutManager.TryGetNodeLabel(node, out NodeLabel nodeLabel))
            {
                return;
            }

            nodeLabel.RemoveAllEffects();
            foreach (var match in result.Matches)
            {
                nodeLabel.AddFindResultTextEffect(match.Index, match.Index + match.Length);
            }

            nodeLabel.IsTextStatic = false;
            nodeLabel.Refresh();
        }

        private bool ShouldRerunSearch(string key)
        {
            // A repeated key skips the search even when the results are empty, so FindNext only
            // advances.
            return IsValidSearchKey(key) && (string.IsNullOrEmpty(_lastSearchKey) || _lastSearchKey != key);
        }
        
        private bool IsValidSearchKey(string key)
        {
            return !string.IsNullOrEmpty(key);
        }

        private void Search(string key)
        {
            _isMindMapChanged = false;
            _lastSearchKey = key;
            _findResults = _mindMapLayoutManager.FindNodes(_lastSearchKey);
            SetupVisuals();
        }
        
        /// <summary>
        /// Gives each found node the find-target state and highlights its matches. Nodes without a
        /// label get only the state.
        /// </summary>
        private void SetupVisuals()
        {
            foreach (NodeSearchResult result in _findResults)
            {
                LayoutNode node = _mindMapLayoutManager.GetNode(result.NodeId);

                if (node == null)
                {
                    continue;
                }
                
                _nodeStatesManager.SetState(node.ID, LayoutNodeStateType.FindTarget);
                
                if (!_mindMapLayoutManager.TryGetNodeLabel(node, out NodeLabel nodeLabel))
                {
                    continue;
                }

                foreach (NodeSearchMatch match in result.Matches)
                {
                    if(match == null)
                        return;

                    nodeLabel.AddFindResultTextEffect(match.Index, match.Index + match.Length);
                }

                _mindMapLayoutManager.UpdateNodeGrpahics(node);
            }
        }
        
        private void DisableVisuals()
        {
            if (_findResults == null)
            {
                return;
            }
            
            foreach (NodeSearchResult result in _findResults)
            {
                // The state is removed by result ID before the node lookup, so it is cleared even
                // for nodes no longer in the layout.
                _nodeStatesManager.RemoveState(result.NodeId, LayoutNodeStateType.FindTarget);
                LayoutNode node = _mindMapLayoutManager.GetNode(result.NodeId);

                if (node == null)
                {
                    continue;
                }
                
                if (!_mindMapLayoutManager.TryGetNodeLabel(node, out NodeLabel nodeLabel))
                {
                    continue;
                }
                
                nodeLabel.RemoveAllEffects();
                _mindMapLayoutManager.UpdateNodeGrpahics(node);
            }
        }

        private void OnMindMapOnCommandExecuted(MindMapCommand mindMapCommand)
        {
            _isMindMapChanged = true;
        }
    }
}
