/*
 * Shared controller for radial popups around one mind map node. It resolves its services from the
 * service locator, selects the node, and asks the subclass to fill the button list that
 * RadialButtonsData exposes. Each button property builds new button data on every read. It picks
 * icon, label, handler, enabled state and premium indicator from the node's current state, the
 * data buffer and the premium feature unlocks. Every handler first closes the view and then does
 * one of three things: opens a follow-up popup or menu, runs a command through the commander, or
 * moves data through the data buffer and selector. Handlers for premium features show the premium
 * packs popup instead when the feature is locked.
 */
using System.Collections.Generic;
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.UI.Menus;
using Scripts.Utils;
using Scripts.Utils.Buffer;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public abstract class NodeRadialPopupControllerBase : IRadialPopupController
    {
        private readonly Camera                         _mindMapCamera;

        private readonly CanvasManager                  _canvasManager;
        private readonly MenusManager                   _menusManager;
        private readonly MindMapCommander               _commander;
        private readonly DataBuffer                     _dataBuffer;
        private readonly NodesSelector                  _nodesSelector;
        private readonly PremiumFeaturesManager         _premiumFeaturesManager;
        protected readonly UIConfig                     UiConfig;
        protected readonly PopupsManager                PopupsManager;
        protected readonly NodeCore                     NodeCore;
        private readonly EventDispatcher                _eventDispatcher;
        protected readonly LocalizationManager          LocalizationManager;
        private readonly PopupsFactory                  _popupsFactory;
        /// <summary>
        /// Filled once in the constructor and never cleared here. The buttons therefore reflect the
        /// node, buffer and unlocks as they were when the popup was created.
        /// </summary>
        private readonly List<MindMapActionButtonData>  _buttonsData = new List<MindMapActionButtonData>();
        
        /// <summary>
        /// All services, NodeCore and UiConfig are assigned before PopulateButtons runs, because
        /// the button getters read them. Calling it earlier would make those getters read null
        /// fields.
        /// </summary>
        protected NodeRadialPopupControllerBase(NodeCore nodeCore)
        {
            _popupsFactory              = ServiceLocator.Resolve<PopupsFactory>();
            _canvasManager              = ServiceLocator.Resolve<CanvasManager>();
            _mindMapCamera              = ServiceLocator.Resolve<SceneComponents>().mindMapCamera;
            PopupsManager               = ServiceLocator.Resolve<PopupsManager>();
            _menusManager               = ServiceLocator.Resolve<MenusManager>();
            _commander                  = ServiceLocator.Resolve<MindMapCommander>();
            _dataBuffer                 = ServiceLocator.Resolve<DataBuffer>();
            _nodesSelector              = ServiceLocator.Resolve<NodesSelector>();
            _premiumFeaturesManager     = ServiceLocator.Resolve<PremiumFeaturesManager>();
            _eventDispatcher            = ServiceLocator.Resolve<EventDispatcher>();
            LocalizationManager         = ServiceLocator.Resolve<LocalizationManager>();

            NodeCore                    = nodeCore;
            UiConfig                    = ServiceLocator.Resolve<UIConfig>();

            // The node stays selected while the popup is open. The copy, cut and paste handlers
            // select it again themselves and unselect it afterwards.
            _nodesSelector.SelectNode(NodeCore.Node);

            PopulateButtons(_buttonsData);
        }

        protected abstract void PopulateButtons(List<MindMapActionButtonData> buttons);   // populate buttons that should be used in this popup

        public abstract string PopupName { get; }

        public abstract Popups PopupType { get; }

        public abstract PopupView View { get; set; }

        /// <summary>
        /// The indicator shows while free node positioning is locked. In that case OnMoveNode opens
        /// the premium packs popup instead of the move menu.
        /// </summary>
        protected MindMapActionButtonData StickToCameraButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.StickToCamera],
                    OnClicked = OnMoveNode,
                    ActionName = LocalizationManager["node_radial_popup_node_move"],
                    ShowIndicator = !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.FreeNodePositioning)
                };
                return buttonData;
            }
        }

        /// <summary>
        /// HasLinkToNode decides between the remove and create variants. Both show the indicator
        /// while jump-to-node is locked, but only OnLink checks the unlock. OnUnlink goes straight
        /// to a confirmation popup.
        /// </summary>
        protected MindMapActionButtonData JumpLinkButton
        {
            get
            {
                MindMapActionButtonData buttonData;

                if (NodeCore.Node.HasLinkToNode)
                {
                    buttonData = new MindMapActionButtonData
                    {
                        Icon = UiConfig[IconId.DeleteLinkToNode],
                        OnClicked = OnUnlink,
                        ActionName = LocalizationManager["node_radial_popup_remove_jump_link"],
                        ShowIndicator = !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.JumpToNode)
                    };
                }
                else
                {
                    buttonData = new MindMapActionButtonData
                    {
                        Icon = UiConfig[IconId.LinkToNode],
                        OnClicked = OnLink,
                        ActionName = LocalizationManager["node_radial_popup_jump_link"],
                        ShowIndicator = !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.JumpToNode)
                    };
                }
                return buttonData;
            }    
        }

        /// <summary>
        /// The folded state read here picks which command the button will run: UnfoldNodeCommand
        /// for a folded node, FoldNodeCommand otherwise.
        /// </summary>
        protected MindMapActionButtonData FoldNodeButton
        {
            get
            {
                MindMapActionButtonData buttonData;
                if (NodeCore.Node.IsFolded)
                    buttonData = new MindMapActionButtonData
                    {
                        Icon = UiConfig[IconId.UnfoldNode],
                        OnClicked = UnfoldNode,
                        ActionName = LocalizationManager["node_radial_popup_unfold"]
                    };
                else
                {
                    buttonData = new MindMapActionButtonData
                    {
                        Icon = UiConfig[IconId.FoldNode],
                        OnClicked = FoldNode,
                        ActionName = LocalizationManager["node_radial_popup_fold"]
                    };
                }
                return buttonData;
            }
        }

        /// <summary>
        /// The button is disabled when the buffer is empty or the selector rejects the buffered
        /// data. Because `&amp;&amp;` short-circuits, Data is only read when HasData is true.
        /// </summary>
        protected MindMapActionButtonData PasteButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.Paste],
                    OnClicked = OnPaste,
                    ActionName = LocalizationManager["node_radial_popup_paste"],
                    IsEnabled = _dataBuffer.HasData && _nodesSelector.CanPaste(_dataBuffer.Data)
                };
                return buttonData;
            }
        }

        /// <summary>
        /// The indicator shows while image nodes are locked. OnNodeImage then routes to the premium
        /// packs popup.
        /// </summary>
        protected MindMapActionButtonData NodeImageButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.ImageNode],
                    OnClicked = OnNodeImage,
                    ActionName = LocalizationManager["node_radial_popup_image_node"],
                    ShowIndicator = !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.ImageNodes)
                };
                return buttonData;
            }
        }

        protected MindMapActionButtonData EditArrowsButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.UnidirectionalArrow],
                    OnClicked = OnEditArrows,
                    ActionName = LocalizationManager["node_radial_popup_edit_arrows"]
                };
                return buttonData;
            }
        }

        protected MindMapActionButtonData CopyButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.CopyNode],
                    OnClicked = OnCopy,
                    ActionName = LocalizationManager["node_radial_popup_copy"]
                };
                return buttonData;
            }
        }

        protected MindMapActionButtonData CutNodeButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.Cut],
                    OnClicked = OnCut,
                    ActionName = LocalizationManager["node_radial_popup_cut"]
                };
                return buttonData;
            }
        }

        protected MindMapActionButtonData AddChildNodeButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.AddChildNode],
                    OnClicked = OnAddChildNode,
                    ActionName = LocalizationManager["node_radial_popup_new_node"]
                };
                return buttonData;
            }
        }

        /// <summary>
        /// Option that is used to select custom node's color.
        /// </summary>
        protected MindMapActionButtonData SelectNodeCustomColorButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.SelectNodeColor],
                    OnClicked = OnSelectNodeColor,
                    ActionName = LocalizationManager["node_radial_popup_custom_node_color"],
                    ShowIndicator = !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.CustomNodeColoring)
                };
                return buttonData;
            }
        }

        protected MindMapActionButtonData EditNodeButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.EditNodeText],
                    OnClicked = OnEditNode,
                    ActionName = LocalizationManager["node_radial_popup_edit"]
                };
                return buttonData;
            }
        }

        protected MindMapActionButtonData DeleteNodeButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.DeleteNode],
                    OnClicked = OnDeleteNode,
                    ActionName = LocalizationManager["node_radial_popup_delete"]
                };
                return buttonData;
            }
        }

        protected MindMapActionButtonData EditHyperlinksButton
        {
            get
            {
                var buttonData = new MindMapActionButtonData
                {
                    Icon = UiConfig[IconId.NodeRadialMenuHyperlink],
                    OnClicked = OnEditHyperlinks,
                    ActionName = LocalizationManager["node_radial_popup_hyperlinks"]
                };
                return buttonData;
            }
        }

        public void Terminate()
        {

        }


        #region IRadialPopupController implementation

        /// <summary>
        /// The node's world position is projected to screen space with the mind map camera, and
        /// that screen point is converted into a world position on the UI canvas. This is
        /// recomputed on every read, so it tracks where the node currently appears.
        /// </summary>
        public Vector3 PopupWorldPosition
        {
            get
            {
                var nodeScreenPosition = _mindMapCamera.WorldToScreenPoint(NodeCore.transform.position);
                var cameraWorldPosition = _canvasManager.ScreenPointToCanvasWorldPosition(nodeScreenPosition);
                return cameraWorldPosition;
            }
        }

        public virtual void OnShowHelpClicked()
        {

        }

        public abstract MindMapActionButtonData OptionsButtonData { get; }

        /// <summary>
        /// What buttons should appear on this radial popup
        /// </summary>
        public IEnumerable<MindMapActionButtonData> RadialButtonsData
        {
            // Returns the list filled in the constructor, in the order the subclass added the
            // buttons.
            get { return _buttonsData; }
        }

        #endregion

        #region Events handling

        /// <summary>
        /// The view closes before the unlock check, so the radial popup is gone whether the premium
        /// packs popup or the color menu follows. The user action event is dispatched only when the
        /// feature is unlocked.
        /// </summary>
        private void OnSelectNodeColor()
        {
            View.Close();

            if (!_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.CustomNodeColoring))
            {
                PopupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.None));
                return;
            }

            _eventDispatcher.DispatchOnUserAction(UserAction.CustomNodeColorActivated);

            var menu = new SelectNodeCustomColorMenu(NodeCore.Node);
            _menusManager.RequestShowMenu(menu);
        }

        /// <summary>
        /// A locked feature leads to the premium packs popup. Otherwise the node's ImageData
        /// decides: null opens the import popup, anything else opens the viewer.
        /// </summary>
        private void OnNodeImage()
        {
            View.Close();

            if (!_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.ImageNodes))
            {
                PopupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.None));
                return;
            }

            _eventDispatcher.DispatchOnUserAction(UserAction.ImageNodesActivated);

            // if the node has no image yet then show an option to add one
            if (NodeCore.Node.ImageData == null)
            {
                var popup = new ImportNodeImagePopup(NodeCore.Node);
                PopupsManager.RequestShowPopup(popup);
            }
            else
            {
                var popup = new ViewImagePopup(NodeCore.Node);
                PopupsManager.RequestShowPopup(popup);
            }
        }

        /// <summary>
        /// This only closes the radial popup and hands the node to DeleteNodePopup, which performs
        /// no deletion here.
        /// </summary>
        private void OnDeleteNode()
        {
            View.Close();

            var popup = new DeleteNodePopup(NodeCore.Node);
            PopupsManager.RequestShowPopup(popup);
        }

        private void OnEditNode()
        {
            View.Close();

            var popup = new EditNodePopup(NodeCore.Node);
            PopupsManager.RequestShowPopup(popup);
        }

        private void OnAddChildNode()
        {
            View.Close();

            var popup = new AddChildNodePopup(NodeCore.Node);
            PopupsManager.RequestShowPopup(popup);
        }

        /// <summary>
        /// Same pattern as the other premium handlers: close, check the unlock, dispatch
        /// MoveNodeActivated, then request the move menu.
        /// </summary>
        private void OnMoveNode()
        {
            View.Close();

            if (!_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.FreeNodePositioning))
            {
                PopupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.None));
                return;
            }

            _eventDispatcher.DispatchOnUserAction(UserAction.MoveNodeActivated);
            var stickToCameraMenu = new StickToCameraMenu(NodeCore.Node);
            _menusManager.RequestShowMenu(stickToCameraMenu);
        }

        /// <summary>
        /// Folding goes through the commander as a command rather than changing the node directly.
        /// </summary>
        private void FoldNode()
        {
            View.Close();

            var cmd = new FoldNodeCommand(NodeCore.Node);
            _commander.Execute(cmd);
        }

        private void UnfoldNode()
        {
            View.Close();

            var cmd = new UnfoldNodeCommand(NodeCore.Node);
            _commander.Execute(cmd);
        }

        /// <summary>
        /// The selector is the buffer's input, so the node is selected, copied, then unselected.
        /// After copying no node is selected, even though the constructor had selected this one.
        /// </summary>
        private void OnCopy()
        {
            View.Close();

            // tell the selector to prepare for copying
            _nodesSelector.SelectNode(NodeCore.Node);

            // and feed it to the buffer
            _dataBuffer.CopyData(_nodesSelector);

            _nodesSelector.UnselectNode();
        }

        /// <summary>
        /// Same select, buffer, unselect sequence as copying, but it calls CutData.
        /// </summary>
        private void OnCut()
        {
            View.Close();

            // tell the selector to prepare for cutting
            _nodesSelector.SelectNode(NodeCore.Node);

            // and feed it to the buffer
            _dataBuffer.CutData(_nodesSelector);

            _nodesSelector.UnselectNode();
        }

        /// <summary>
        /// CopyPasteUsed is dispatched only here, not on copy or cut, and before the paste runs.
        /// The node is selected first because Paste reads the target from the selector.
        /// </summary>
        private void OnPaste()
        {
            View.Close();

            _eventDispatcher.DispatchOnUserAction(UserAction.CopyPasteUsed);

            // notify selector where to paste
            _nodesSelector.SelectNode(NodeCore.Node);

            // execute paste operation
            _dataBuffer.Paste(_nodesSelector);

            _nodesSelector.UnselectNode();
        }

        /// <summary>
        /// Unlike the other premium handlers, this dispatches no user action event before opening
        /// its menu.
        /// </summary>
        private void OnLink()
        {
            View.Close();

            if (!_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.JumpToNode))
            {
                PopupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.None));
                return;
            }

            var menu = new LinkToNodeMenu(NodeCore.Node);
            _menusManager.RequestShowMenu(menu);
        }

        /// <summary>
        /// The node is captured in a local for the confirmation callback. UnlinkNodeCommand is
        /// built and executed only inside onConfirmed. The message is formatted with the node's
        /// text.
        /// </summary>
        private void OnUnlink()
        {
            View.Close();

            var nodeData = NodeCore.Node;

            System.Action onConfirmed = () =>
            {
                var cmd = new UnlinkNodeCommand(nodeData);
                _commander.Execute(cmd);
            };

            var popup = new YesNoPopup(onConfirmed, null, LocalizationManager.GetFormattedString("node_radial_popup_remove_jump_link_confirm_message", nodeData.Text));
            PopupsManager.RequestShowPopup(popup);
        }

        /// <summary>
        /// No premium check here. ArrowsActivated is dispatched every time the arrows menu is
        /// requested.
        /// </summary>
        private void OnEditArrows()
        {
            View.Close();

            _eventDispatcher.DispatchOnUserAction(UserAction.ArrowsActivated);

            var menu = new EditArrowsMenu(NodeCore.Node);
            _menusManager.RequestShowMenu(menu);
        }

        private void OnEditHyperlinks()
        {
            View.Close();

            var popup = new EditHyperlinksPopup(NodeCore.Node);
            PopupsManager.RequestShowPopup(popup);
        }
        #endregion
    }
}
