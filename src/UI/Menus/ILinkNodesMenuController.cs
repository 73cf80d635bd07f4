/*
 * Node-linking menu controller: exposes the linking and target nodes, icon and action text, plus
 * view-setup, node-pick and confirm callbacks.
 */
using Scripts.MindMap.Layout;
using UnityEngine;

namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface ILinkNodesMenuController : IMenuController
    {
        NodeCore LinkingNodeCore { get; }
        NodeCore LinkToNodeCore { get; }

        Sprite LinkIcon { get; }
        string LinkActionString { get; }

        void OnViewInitialized();

        void OnConfirmLink();

        void OnNodeSelected(NodeCore nodeCore);
    }
#pragma warning restore
}
