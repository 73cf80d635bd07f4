/*
 * Link-nodes menu that links the source node to the tapped node by running a LinkToNodeCommand
 * through the commander. Its icon comes from the UI config and its hint from localization.
 */
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
    public class LinkToNodeMenu : LinkNodesMenuBase
    {
        private UIConfig _uiConfig;
        private Scripts.Localization.LocalizationManager _localizationManager;

        public LinkToNodeMenu( LayoutNode node )
                : base( node )
        {
            _localizationManager = ServiceLocator.Resolve<Scripts.Localization.LocalizationManager>();
            _uiConfig = ServiceLocator.Resolve<UIConfig>();
        }

        public override string MenuName
        {
            get
            {
                return "Set Link To Node";
            }
        }

        protected override void LinkNodes()
        {
            // Reached from OnConfirmLink only after CanLinkNodes holds, so LinkNode and
            // SelectedNode are both set here.
            LinkToNodeCommand command = new LinkToNodeCommand( LinkNode, SelectedNode );
            Commander.Execute( command );
        }

        public override Sprite LinkIcon
        {
            get
            {
                return _uiConfig[IconId.LinkToNode];
            }
        }

        public override string LinkActionString
        {
            get
            {
                return _localizationManager["link_node_menu_hint"];
            }
        }
    }
}
