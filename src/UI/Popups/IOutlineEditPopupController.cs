/*
 * Outline edit popup controller: exposes the mind map name, its layout node list and count, and a
 * scroll position; handles search with next, previous and cancel steps and a per-node highlight
 * check; and takes index-based edit, reparent and new-root requests plus lifecycle hooks.
 */
using System.Collections.Generic;
using Scripts.MindMap.Layout;
using UnityEngine;


namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IOutlineEditPopupController : IPopupController
    {
        string MindMapName { get; }
        string SearchInputFieldValue { get; }

        void OnExportToWordClicked();
        void OnSearch(string searchString);
        void OnEditNode(int nodeIndex);

        List<LayoutNode> LayoutNodes { get; }

        int LayoutNodesCount { get; }

        Vector2 ScrollPosition { get; }
        void OnBeforePopupHide();
        void OnBeforePopupClosed();
        void OnBeforePopupInitialized();
        void OnNextSearchResultClicked();
        void OnPreviousSearchResultClicked();
        void OnPlaceNodeIntoNode(int nodeToReparentIndex, int nodeToPutIntoIndex);
        void OnPlaceAsNewRoot(int nodeToPlaceIndex, int rootNodeToReplaceIndex);
        bool IsSearchPanelActivated { get; }
        string SearchResultsNumberString { get; }
        void OnCancelSearch();
        bool IsItemHighlighted(LayoutNode node);

        /// <summary>
        /// Kept apart from OnSearch, so a string can be checked without running a search.
        /// </summary>
        bool CanSearchString(string searchString);
    }
#pragma warning restore
}
