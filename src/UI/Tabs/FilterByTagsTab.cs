/*
 * Tab controller that filters the mind map by tags. The user toggles tags in the view, which keeps
 * _selectedTags current and enables confirm only while at least one tag is selected. On confirm,
 * every node in every root tree whose ID is not among the nodes carrying the selected tags gets
 * the FilteredOut state, and the layout is rebuilt; any previous filter is cleared first.
 * Terminating the tab clears the filter again. Listeners learn of selection changes and close
 * requests through two events.
 */
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.UI.Menus;
using Scripts.Utils;
using System;
using System.Collections.Generic;

namespace Scripts.UI.Tabs
{
    public class FilterByTagsTab : FilterByTagsTabController
    {
        /// <summary>
        /// A passed set is used as is, not copied, so the caller sees later changes; null starts an
        /// empty set.
        /// </summary>
        public FilterByTagsTab(HashSet<string> selectedTags = null)
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _selectedTags = selectedTags ?? new HashSet<string>();
            _tagsManager = ServiceLocator.Resolve<TagsManager>();

        }

        /// <summary>
        /// Replaces the base default of true, so confirm is possible only with a selection.
        /// </summary>
        public override bool CanConfirm => _selectedTags.Count > 0;

        public override TagsTabView View
        {
            get
            {
                return _view;
            }
            protected set
            {
                // A view of any other type leaves _view null.
                _view = value as FilterByTagsTabView;
            }
        }

        private FilterByTagsTabView _view;
        private readonly TagsManager _tagsManager;
        private readonly HashSet<string> _selectedTags;
        private readonly MindMapLayoutManager _layoutManager;
        private readonly NodeStatesManager _nodeStatesManager;

        /// <summary>
        /// IDs matched by the last confirm; null means no filter is applied, and ResetFilteredNodes
        /// then skips the layout update.
        /// </summary>
        private HashSet<string> _filteredNodeIds;

        public override Dictionary<string, NodeTag> Tags => _tagsManager.Tags;

        public override bool ShowCrossButton => false;

        public override HashSet<string> SelectedTags => _selectedTags;

        public override bool ShowTagCounter => true;

        public override bool IsTagSelected(string tagName)
        {
            return _selectedTags.Contains(tagName);
        }

        public event Action OnNumbeOfSelectedTagsChangedEvent;

        public event Action OnCloseRequested;

        /// <summary>
        /// Reports the change and refreshes the confirm button; the tag widget flips its own look
        /// in TagsTabView.
        /// </summary>
        public override void OnSelected(NodeTag tag, bool isSelected)
        {

            if (isSelected)
            {
                _selectedTags.Add(tag.Name);
            }
            else
            {
                _selectedTags.Remove(tag.Name);
            }

            if(OnNumbeOfSelectedTagsChangedEvent != null)
            {
                OnNumbeOfSelectedTagsChangedEvent();
            }

            // ReferenceEquals tests only for a C# null reference, without UnityEngine.Object's
            // overloaded comparison.
            if(!ReferenceEquals(_view, null))
            {
                _view.CanConfirm = CanConfirm;
            }
        }

        public override void OnCrossButtonClicked(NodeTag tag)
        {
            
        }

        /// <summary>
        /// A typed name can only select an existing tag; unknown or already-selected names are
        /// ignored, and no tag is created.
        /// </summary>
        public override void OnAddNewTag(string tagName)
        {
            if (Tags.ContainsKey(tagName) && !_selectedTags.Contains(tagName))
            {
                _selectedTags.Add(tagName);
                View.SetTagSelected(tagName, true);

                if (OnNumbeOfSelectedTagsChangedEvent != null)
                {
                    OnNumbeOfSelectedTagsChangedEvent();
                }

                _view.CanConfirm = CanConfirm;
            }
        }

        /// <summary>
        /// Example: if the selected tags map to nodes {a, c} in a tree a→b→c, only b is marked
        /// FilteredOut.
        /// </summary>
        public override void OnConfirm()
        {
            // Clearing first lets nodes hidden by an earlier confirm reappear when they match the
            // new selection.
            ResetFilteredNodes();

            _filteredNodeIds = _tagsManager.GetNodeIds(SelectedTags);

            var rootNodes = _layoutManager.RootNodes;
            foreach (LayoutNode rootNode in rootNodes)
            {
                rootNode.ForEach((node) =>
                {
                    if (!_filteredNodeIds.Contains(node.ID))
                    {
                        _nodeStatesManager.SetState(node.ID, LayoutNodeStateType.FilteredOut, -1);
                    }
                });
            }

            // The layout updates once, after all states are set.
            _layoutManager.UpdateLayout();

            if (OnCloseRequested != null)
            {
                OnCloseRequested();
            }
        }

        public override void OnBeforeTabOpen()
        {
        }

        public override void OnBeforeTabClose()
        {
        }

        public override void OnBeforeTerminate()
        {
            ResetFilteredNodes();
        }

        /// <summary>
        /// The state is removed from all nodes even when no filter is recorded; the layout updates
        /// only when one was.
        /// </summary>
        private void ResetFilteredNodes()
        {
            _nodeStatesManager.RemoveStateFromAllNodes(LayoutNodeStateType.FilteredOut);
            if (_filteredNodeIds == null)
            {
                return;
            }
            _filteredNodeIds.Clear();
            _filteredNodeIds.Clear();
            _filteredNodeIds = null;

            _layoutManager.UpdateLayout();
        }
    }
}
