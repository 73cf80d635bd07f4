/*
 * Shows a world-space canvas of buttons next to a mind map node. It has one button per hyperlink,
 * up to the number of hyperlink buttons, plus jump-link, memo and unfold buttons that appear only
 * when the node has those features. Awake wires the buttons and resolves services. Refresh must
 * run after NodeCore is set: it reads the node to toggle buttons, asks for favicons that arrive
 * later through OnHyperlinkIconImported, and re-runs the circular layout. Clicks become URL
 * opening, a description popup, or commands sent through the commander. Facing and Alpha are
 * driven from outside every frame.
 */
using System;
using System.Collections.Generic;
using Scripts.ARCoreExtensions;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.UI;
using Scripts.UI.Components;
using Scripts.UI.Popups;
using Scripts.Utils;
using Scripts.Utils.Url;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.MindMap.Layout
{
    [RequireComponent(typeof(Canvas))]
    public class NodeActionMenu : NodeVisualElement
    {
        /// <summary>
        /// Camera distance used when focusing on the target of a jump link.
        /// </summary>
        private static readonly float FocusDistance = 7f;

        [SerializeField]
        private HyperlinkButton[] _hyperlinkButtons;
        [SerializeField]
        private Button _linkToNodeButton;
        [SerializeField]
        private Button _memoButton;
        [SerializeField]
        private Button _unfoldNodeButton;

        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private CircleLayout _buttonsLayout;

        private Canvas _canvas;
        private MindMapCameraAnimations _cameraAnimations;
        private PopupsManager _popupsManager;
        private MindMapLayoutManager _layoutManager;
        private MindMapCommander _commander;
        private UIConfig _uiConfig;
        private ImportImageManager _importImageManager;
        private AddWebLinkRequest _editWebLinkRequest;
        /// <summary>
        /// Position in the node's hyperlink list that a completed edit replaces or removes.
        /// </summary>
        private int _edittedHyperlinkIndex;
        private NodeCore _nodeCore;
        private UrlManager _urlManager;

        public float Alpha
        {
            get { return _canvasGroup.alpha; }
            set { _canvasGroup.alpha = value; }
        }

        public override NodeCore NodeCore
        {
            get { return _nodeCore; }

            set
            {
                // Moving to a different node drops the pending edit subscription, so a late
                // completion can't rewrite the new node's links. Assigning the same core again
                // keeps it.
                if (!ReferenceEquals(_nodeCore, value) && _editWebLinkRequest != null) {
                    _editWebLinkRequest.OnCompletedEvent -= OnEditWebLinkRequestCompleted;
                    _editWebLinkRequest = null;
                }

                _nodeCore = value;
            }
        }

        protected void Awake()
        {
            _linkToNodeButton.onClick.AddListener(OnLinkToNodeActivated);
            _memoButton.onClick.AddListener(OnMemoActivated);
            _unfoldNodeButton.onClick.AddListener(OnUnfoldNode);

            _canvas = GetComponent<Canvas>();
            Camera cameraMenusFace = ServiceLocator.Resolve<MindMapCamera>().CachedCamera;
            _canvas.worldCamera = cameraMenusFace;

            _cameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _commander = ServiceLocator.Resolve<MindMapCommander>();
            _uiConfig = ServiceLocator.Resolve<UIConfig>();
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
            _urlManager = ServiceLocator.Resolve<UrlManager>();

            foreach (HyperlinkButton hyperlinkButton in _hyperlinkButtons) {
                hyperlinkButton.OnClickedEvent += OnHyperlinkButtonClicked;
            }
        }

        private void OnDestroy()
        {
            foreach (HyperlinkButton hyperlinkButton in _hyperlinkButtons) {
                if (hyperlinkButton != null) {
                    hyperlinkButton.OnClickedEvent -= OnHyperlinkButtonClicked;
                }
            }
        }

        private void OnHyperlinkButtonClicked(HyperlinkButton hyperlinkButton)
        {
            // Index is assigned in Refresh, so it matches a position in Hyperlinks as of the last
            // refresh.
            string url = _nodeCore.Node.Hyperlinks[hyperlinkButton.Index];
            OpenUrlCommand cmd = _urlManager.GetOpenUrlCommand(url);
            cmd.Execute(url);
        }

        private void OnEditWebLinkRequestCompleted(AddWebLinkRequest request)
        {
            // Only the currently tracked request counts, and only once it is processed and its URL
            // actually changed.
            if (request == null || _editWebLinkRequest != request || !request.IsRequestProcessed || !request.IsUrlChanged) {
                return;
            }

            // Edits a copy of the list and a clone of the node, so the command receives both the
            // old and the new node. An empty URL deletes the entry; otherwise the trimmed URL
            // replaces it.
            var hyperlinks = new List<string>(NodeCore.Node.Hyperlinks);
            if (string.IsNullOrEmpty(request.Url)) {
                hyperlinks.RemoveAt(_edittedHyperlinkIndex);
            }
            else {
                hyperlinks[_edittedHyperlinkIndex] = request.Url.Trim();
            }

            LayoutNode editedNode = NodeCore.Node.Clone();
            editedNode.Hyperlinks = hyperlinks;

            var editNodeCommand = new EditNodeCommand(NodeCore.Node, editedNode);
            _commander.Execute(editNodeCommand);
        }

        public override void Refresh()
        {
            // Buttons past the hyperlink count are hidden, and hyperlinks past the button count
            // get no button. For example, 3 links and 5 buttons show buttons 0–2 and hide 3–4.
            int index = 0;
            foreach (HyperlinkButton hyperlinkButton in _hyperlinkButtons)
            {
                if (index < NodeCore.Node.Hyperlinks.Count) {
                    string url = NodeCore.Node.Hyperlinks[index];
                    hyperlinkButton.Index = index;
                    // Shows the generic icon and drops any old favicon until the asynchronous
                    // import for this URL answers.
                    hyperlinkButton.Favicon = null;
                    hyperlinkButton.Icon = _uiConfig[IconId.NodeActionMenuHyperlink];
                    _importImageManager.RequestUrlFaviconImport(url, OnHyperlinkIconImported);
                    hyperlinkButton.gameObject.SetActive(true);
                }
                else {
                    hyperlinkButton.gameObject.SetActive(false);
                }

                ++index;
            }

            _linkToNodeButton.gameObject.SetActive(NodeCore.Node.HasLinkToNode);
            _memoButton.gameObject.SetActive(!string.IsNullOrEmpty(NodeCore.Node.Memo));
            _unfoldNodeButton.gameObject.SetActive(NodeCore.Node.IsFolded);

            // restart layout after visibility conditions updated
            _buttonsLayout.UpdateLayout();
        }

        private void OnHyperlinkIconImported(ImportImageRequest imageRequest)
        {
            // The import can finish after the menu was cleared or moved to another node, so the
            // callback checks the current node. It matches by URL, not by request order, so every
            // button whose link equals the imported URL gets the texture.
            if (NodeCore == null) {
                return;
            }

            for (int i = 0; i < NodeCore.Node.Hyperlinks.Count; i++) {
                string url = NodeCore.Node.Hyperlinks[i];
                if (url != imageRequest.Url || i >= _hyperlinkButtons.Length) {
                    continue;
                }

                HyperlinkButton hyperlinkButton = _hyperlinkButtons[i];
                hyperlinkButton.Favicon = imageRequest.ImportedImage.Texture;
            }
        }

        public override void OnPositionUpdated()
        {
        }

        public virtual void FaceCamera(Transform cameraTransform)
        {
            // Looks along the sum of its own forward and the camera's forward, which turns it
            // about halfway toward the camera's facing on each call. Called every LateUpdate, it
            // settles over a few frames instead of snapping.
            Vector3 dirSum = CachedTransform.forward + cameraTransform.forward;
            Quaternion faceCameraRotation = Quaternion.LookRotation(dirSum);
            CachedTransform.rotation = faceCameraRotation;
        }

        private void OnMemoActivated()
        {
            var description = new DescriptionPopup(NodeCore.Node.Text, NodeCore.Node.Memo);
            _popupsManager.RequestShowPopup(description);
        }

        private void OnLinkToNodeActivated()
        {
            LayoutNode toNode = _layoutManager.GetNode(NodeCore.Node.Link);
            if (toNode == null) {
                Debug.LogError("Failed to activate Jump Link, link target is not found: " + NodeCore.Node.Link);
                return;
            }

            // Unfolds the topmost folded ancestor and asks again after each command, so it keeps
            // going until no ancestor of the target is folded and the target can be shown.
            if (!toNode.IsRoot) {
                LayoutNode foldedNode = toNode.Parent.GetTopFoldedNode();
                while (foldedNode != null) {
                    var unfoldCommand = new UnfoldNodeCommand(foldedNode);
                    _commander.Execute(unfoldCommand);
                    foldedNode = toNode.Parent.GetTopFoldedNode();
                }
            }

            NodeCore toNodeCore = _layoutManager.GetNodeCore(toNode.ID);
            // The target's core may not exist even though its layout node does, so the camera only
            // moves when a core is found.
            if (toNodeCore != null) {
                _cameraAnimations.Focus(toNodeCore.CachedTransform.position, FocusDistance);
            }
        }

        private void OnUnfoldNode()
        {
            var unfoldCommand = new UnfoldNodeCommand(NodeCore.Node);
            _commander.Execute(unfoldCommand);
        }
    }
}
