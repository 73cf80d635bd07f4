/*
 * Share menu controller listing share settings and sharing with the chosen one.
 */
using Scripts.MindMap;

namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface IShareMenuController : IMenuController
    {
        MindMapShareSettings[] ShareOptions { get; }

        void OnShare(MindMapShareSettings shareSettings);
    }
#pragma warning restore
}
