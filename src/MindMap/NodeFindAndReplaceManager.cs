/*
 * Drives find-and-replace over mind map node text. It asks the layout manager for matches,
 * highlights them on node labels, steps the camera through them one match at a time, and replaces
 * either the current match or all of them through commands. Each public call first goes through
 * UpdateSearchKey, which decides whether the stored results are still usable. _currentIndex picks
 * the result node and _matchIndex the match inside it, and both are -1 when nothing is selected.
 * Replaced matches are set to null in place. Folded ancestors are opened for hidden matches and
 * tracked, so DisableVisuals can close them again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
    public class NodeFindAndReplaceManager : MonoBehaviour
    {
        /// <summary>
        /// True both before any search has run and when the last search found nothing.
        /// </summary>
        public bool NoSearchResults
        {
            get { return _findResults == null || _findResults.Length==0; }
        }
        
        /// <summary>
        /// Per-node results of the last search. This is null before a search, after Clear, and
        /// after GoToNextResult finds no unused match left.
        /// </summary>
        private NodeSearchResult[] _findResults;
        /// <summary>
        /// Index into _findResults of the node now focused, or -1 when none is selected.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Index of the selected match in that node's Matches array. At -1, the increment in
        /// GoToNextMatch lands on entry 0.
        /// </summary>
        private int _matchIndex;
        /// <summary>
        /// Set by any executed, undone or redone command, so the next call searches again with the
        /// same key.
        /// </summary>
        private bool _isMindMapChanged;
        private string _lastSearchKey;
        /// <summary>
        /// IDs of folded ancestors that SetupVisuals gave the ignore-folding state so their hidden
        /// children get labels. DisableVisuals removes the state and empties the list.
        /// </summary>
        private readonly List<string> _nodesWithIgnoreFolding = new List<string>();
        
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

            // Executed, redo and undo all feed one handler, because any of them can change node
            // text and leave stored match positions stale.
            _mindMapCommander.OnCommandExecutedAction += OnMindMapOnCommandExecuted;
            _mindMapCommander.OnCommandRedoAction += OnMindMapOnCommandExecuted;
            _mindMapCommander.OnCommandUndoAction += OnMindMapOnCommandExecuted;
        }
        
        protected void OnDestroy()
        {
            // The commander field stays null if Awake did not assign it, so it is checked before
            // unsubscribing.
            if (_mindMapCommander != null)
            {
                _mindMapCommander.OnCommandExecutedAction -= OnMindMapOnCommandExecuted;
                _mindMapCommander.OnCommandRedoAction -= OnMindMapOnCommandExecuted;
                _mindMapCommander.OnCommandUndoAction -= OnMindMapOnCommandExecuted;    
            }
        }
        
        /// <summary>
        /// Returns false and clears everything for a null or empty key. A new key reruns the search
        /// from scratch, while the same key after an undo, redo or executed command re-searches
        /// without resetting the position unless it is past the new results.
        /// </summary>
        private bool UpdateSearchKey(string key)
        {
            if (!IsValidSearchKey(key))
            {
                Clear();
                return false;
            }

            // Example: searching "cat" after "ca" takes this branch and starts over at -1.
            // Searching "cat" again with no edit in between takes neither branch and keeps the
            // position.
            if (ShoudRerunSearch(key))
            {
                Clear();
                Search(key);
            }
            else if (_isMindMapChanged)
            {
                // Old highlights are removed before searching again, because the positions they
                // were drawn from may no longer fit the edited text.
                ClearCurrentSelectedTextVisual();
                DisableVisuals();
                Search(key);
                // Example: the position was result 4 and the edit left 3 results, so both indices
                // reset and the next step starts at result 0.
                if (_currentIndex >= _findResults.Length)
                {
                    _currentIndex = -1;
                    _matchIndex = -1;
                }
            }

            return true;
        }
        
        /// <summary>
        /// With no results the selection stays as it is. Otherwise the call moves one match
        /// forward.
        /// </summary>
        public void FindNext(string key)
        {
            if (!UpdateSearchKey(key))
            {
                return;
            }

            if (_findResults != null && _findResults.Length > 0)
            {
                GoToNextResult();
            }
        }

        /// <summary>
        /// Replaces only the selected match and then moves on to the next one. Returns false when
        /// it only selected a first match or had nothing to replace.
        /// </summary>
        public bool Replace(string replaceString, string searchKey)
        {
            if (!UpdateSearchKey(searchKey))
            {
                return false;
            }

            // The first Replace after a search only selects and shows a match, so the user sees
            // what will change before any text is edited.
            if (_currentIndex == -1 && _findResults.Length > 0)
            {
                GoToNextResult();
                return false;
            }

            // A _matchIndex at or past the end means this node's matches are used up, so nothing
            // is replaced.
            if (_findResults == null || _currentIndex == -1 || _matchIndex >= _findResults[_currentIndex].Matches.Length)
            {
                return false;
            }
            
            NodeSearchResult searchResult = _findResults[_currentIndex];
            LayoutNode node = _mindMapLayoutManager.GetNode(searchResult.NodeId);

            NodeSearchMatch[] matches = searchResult.Matches;
            NodeSearchMatch match = matches[_matchIndex];

            // Example: the text is "a cat", the match is at 2 with length 3, and the replacement
            // is "dog", which gives "a dog".
            string newText = node.Text.Remove(match.Index, match.Length)
                                      .Insert(match.Index, replaceString);

            // Later matches in the same node shift by the length difference, so their indices stay
            // valid for the next Replace. Example: replacing "cat" (3) at 0 with "tiger" (5) moves
            // a match at 8 to 10. Matches before the edited one keep their index.
            for (int i=0; i<matches.Length; i++)
            {
                NodeSearchMatch matchedEntry = matches[i];
                if (matchedEntry == null || i == _matchIndex)
                {
                    continue;
                }
                
                if (matchedEntry.Index > match.Index)
                {
                    matchedEntry.Index += replaceString.Length - match.Length;
                }
            }
            
            // The old text goes into the command along with the new text, so the change can be
            // undone.
            var command = new ReplaceInNodeTextCommand(node.ID, node.Text, newText);
            _mindMapCommander.Execute(command);
            // The used match is nulled rather than removed. This keeps array positions, and so
            // _matchIndex, aligned with the highlight loops.
            searchResult.Matches[_matchIndex] = null;

            // Clears the changed flag that executing the command may have set. FindNext then keeps
            // the adjusted matches instead of searching the new text again.
            _isMindMapChanged = false;
            FindNext(_lastSearchKey);

            return true;
        }

        /// <summary>
        /// Builds the new text for every result node in one pass and applies all of it as a single
        /// command.
        /// </summary>
        public void ReplaceAll(string replaceString, string searchKey)
        {
            if (!UpdateSearchKey(searchKey))
            {
                return;
            }

            if (_findResults == null)
            {
                return;
            }
            
            var nodeIds = new List<string>();
            var oldText = new List<string>();
            var newText = new List<string>();
            
            foreach (NodeSearchResult searchResult in _findResults)
            {
                LayoutNode node = _mindMapLayoutManager.GetNode(searchResult.NodeId);

                if (node == null)
                {
                    continue;
                }
                
                NodeSearchMatch[] matches = searchResult.Matches;        
                var builder = new StringBuilder(node.Text);

                // Running shift between the builder and the stored indices, which refer to the
                // text before this pass. Matches are taken in array order. Example: two matches of
                // "ab" at 0 and 5 replaced by "xyz" are edited at 0 and 6.
                int nodeTextOffset = 0;

                for (int i = 0; i < matches.Length; i++)
                {
                    NodeSearchMatch match = matches[i];
                    // Matches already used by Replace are skipped, because their text has already
                    // been replaced.
                    if (match == null)
                    {
                        continue;
                    }

                    builder.Remove(nodeTextOffset + match.Index, match.Length);
                    builder.Insert(nodeTextOffset + match.Index, replaceString);

                    nodeTextOffset += replaceString.Length - match.Length;
                }

                // A node whose matches are all null is still added, with new text equal to its old
                // text.
                nodeIds.Add(node.ID);
                oldText.Add(node.Text);
                newText.Add(builder.ToString());
            }

            // The selection highlight is cleared before the command changes the text, because its
            // positions refer to the old text.
            ClearCurrentSelectedTextVisual();
            var command = new ReplaceAllTextInNodesCommand(nodeIds, oldText, newText);
            _mindMapCommander.Execute(command);

            // Besides removing highlights, this also closes any ancestors that were opened for
            // hidden results.
            DisableVisuals();
            // Every match is used, so nothing stays selected; the next Replace starts from its search again.
            _currentIndex = -1;
            _matchIndex = -1;
        }
        
        /// <summary>
        /// Moves to the next unused match, first within the current node and then through the
        /// following nodes with wraparound. It focuses the camera on that node and redraws its
        /// highlights.
        /// </summary>
        public void GoToNextResult()
        {
            if (_currentIndex != -1)
            {
                ClearCurrentSelectedTextVisual();
            }

            LayoutNode node = null;
            // Trying the current node first means a node with several matches is visited match by
            // match before the search moves on.
            if (_currentIndex != -1 && _currentIndex < _findResults.Length)
            {
                node = GoToNextMatch();
            }
            
            // Makes at most one lap over the results. Each step resets _matchIndex and advances
            // the node modulo the count: with 3 results, from -1 the first step gives 0, and from
            // 2 it gives 0 again.
            for (int i=0; i<_findResults.Length && node == null; i++)
            {
                _matchIndex = -1;
                _currentIndex = (_currentIndex + 1) % _findResults.Length;
                node = GoToNextMatch();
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
            else
            {
                // No unused match is left anywhere. With null results, ShoudRerunSearch makes the
                // next call search again even for the same key.
                _findResults = null;
            }
        }

        public void Clear()
        {
            // The selected highlight is cleared first, and the results are nulled last, because
            // both this step and DisableVisuals read _findResults.
            ClearCurrentSelectedTextVisual();

            _currentIndex = -1;
            _matchIndex = -1;
            _lastSearchKey = null;

            DisableVisuals();
            
            _findResults = null;
        }

        /// <summary>
        /// Marks the selected match differently from the node's other matches, and keeps the label
        /// text static while it is selected.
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

            // Null entries are counted too, so this counter stays aligned with _matchIndex.
            int matchIndex = 0;
            foreach (var match in result.Matches)
            {
                if (match != null)
                {
                    if (matchIndex == _matchIndex)
                    {
                        nodeLabel.AddSelectedTextEffect(match.Index, match.Index + match.Length);    
                    }
                    else
                    {
                        nodeLabel.AddFindResultTextEffect(match.Index, match.Index + match.Length);
                    }    
                }

                matchIndex++;
            }

            nodeLabel.IsTextStatic = true;
            nodeLabel.Refresh();
        }

        /// <summary>
        /// Returns the selected node's label to plain highlights of its unused matches and releases
        /// its static text. It stops early when there is no valid selection or the node or label is
        /// missing.
        /// </summary>
        private void ClearCurrentSelectedTextVisual()
        {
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
                if (match == null)
                {
                    continue;
                }

                nodeLabel.AddFindResultTextEffect(match.Index, match.Index + match.Length);    
            }

            nodeLabel.IsTextStatic = false;
            nodeLabel.Refresh();
        }

        private bool ShoudRerunSearch(string key)
        {
            // Null results also force a fresh search, as well as a new or first key.
            return IsValidSearchKey(key) && (string.IsNullOrEmpty(_lastSearchKey) || _lastSearchKey != key || _findResults == null);
        }

        /// <summary>
        /// Skips null entries within the current node. It returns the node while a match remains,
        /// and otherwise null, with _matchIndex left at Matches.Length.
        /// </summary>
        private LayoutNode GoToNextMatch()
        {
            NodeSearchResult result = _findResults[_currentIndex];
            NodeSearchMatch[] otherMatches = result.Matches;
            
            _matchIndex++;
            while (_matchIndex < otherMatches.Length && otherMatches[_matchIndex] == null)
            {
                _matchIndex++;
            }

            return _matchIndex < result.Matches.Length ? _mindMapLayoutManager.GetNode(result.NodeId) : null;
        }

        private bool IsValidSearchKey(string key)
        {
            return !string.IsNullOrEmpty(key);
        }

        private void Search(string key)
        {
            // The flag is reset and the key recorded before asking for results, so the stored
            // results always belong to _lastSearchKey.
            _isMindMapChanged = false;
            _lastSearchKey = key;
            _findResults = _mindMapLayoutManager.FindNodes(_lastSearchKey);
            SetupVisuals();
        }
        
        /// <summary>
        /// Gives each result node the find-target state and highlights its matches. A node with no
        /// label lies under folded ancestors, and those are opened so a label can be built.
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
                
                if (!_mindMapLayoutManager.TryGetNodeLabel(node, out var nodeLabel))
                {
                    LayoutNode ignoreFoldingNode = null;
                    // Walks up to the root, marking each folded ancestor that is not already
                    // marked. ignoreFoldingNode ends as the topmost of them, so visuals are
                    // rebuilt from there down.
                    for (LayoutNode parent = node.parent; parent != null; parent = parent.parent)
                    {
                        if (parent.IsFolded && !_nodeStatesManager.IsInState(parent.ID, LayoutNodeStateType.IngoreFolding))
                        {
                            ignoreFoldingNode = parent;
                            _nodeStatesManager.SetState(ignoreFoldingNode.ID, LayoutNodeStateType.IngoreFolding);
                            _nodesWithIgnoreFolding.Add(ignoreFoldingNode.ID);
                        }
                    }
                    
                    if (ignoreFoldingNode != null)
                    {
                        _mindMapLayoutManager.CreateLayoutVisualsRecursively(ignoreFoldingNode);
                        _mindMapLayoutManager.UpdateLayout();
                    }
                    else
                    {
                        // If no ancestor was newly opened, no label is created here and the node
                        // only keeps its state.
                        continue;
                    }

                    if (!_mindMapLayoutManager.TryGetNodeLabel(node, out nodeLabel))
                    {
                        continue;
                    }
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

        /// <summary>
        /// Reverses SetupVisuals. It removes state and effects from each result node, then ends
        /// ignore-folding on the tracked ancestors.
        /// </summary>
        private void DisableVisuals()
        {
            if (_findResults == null)
            {
                return;
            }
            
            foreach (NodeSearchResult result in _findResults)
            {
                LayoutNode node = _mindMapLayoutManager.GetNode(result.NodeId);

                if (node == null)
                {
                    continue;
                }
                
                _nodeStatesManager.RemoveState(node.ID, LayoutNodeStateType.FindTarget);
                
                if (!_mindMapLayoutManager.TryGetNodeLabel(node, out NodeLabel nodeLabel))
                {
                    continue;
                }
                
                nodeLabel.RemoveAllEffects();
                _mindMapLayoutManager.UpdateNodeGrpahics(node);
            }

            bool layoutChanged = false;
            foreach (var nodeId in _nodesWithIgnoreFolding)
            {
                LayoutNode node = _mindMapLayoutManager.GetNode(nodeId);
                if (node == null)
                {
                    continue;
                }

                if (_nodeStatesManager.IsInState(node.ID, LayoutNodeStateType.IngoreFolding))
                {
                    _nodeStatesManager.RemoveState(node.ID, LayoutNodeStateType.IngoreFolding);
                    LayoutNode parent = node.parent;

                    bool parentIsFolded = false;
                    // Checks ancestors upward until one is folded. If one is, the node stays
                    // hidden and its visuals are left as they are.
                    for (; parent != null && !parentIsFolded; parentIsFolded = parent.IsFolded, parent = parent.parent){}

                    if (parentIsFolded)
                    {
                        continue;
                    }

                    // Rebuilding the node's visuals drops the children that were shown only while
                    // folding was ignored.
                    _mindMapLayoutManager.DeleteLayoutVisualsRecursively(node);
                    _mindMapLayoutManager.CreateLayoutVisuals(node);
                    _mindMapLayoutManager.CreateArrowsLayoutVisuals(node);
                    layoutChanged = true;
                }
            }
            
            // The layout is recalculated once, after all tracked nodes have been rebuilt.
            if(layoutChanged)
                _mindMapLayoutManager.UpdateLayout();
            
            _nodesWithIgnoreFolding.Clear();
        }

        private void OnMindMapOnCommandExecuted(MindMapCommand mindMapCommand)
        {
            _isMindMapChanged = true;
        }

    }
}
