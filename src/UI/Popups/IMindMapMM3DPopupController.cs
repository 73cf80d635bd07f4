/*
 * Mind map popup controller that adds background selection data, a background panel controller,
 * and a before-close hook.
 */
using Scripts.UI.Components;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IMindMapMM3DPopupController : IMindMapPopupController, IPopupController
    {
        MindMapBackgroundSelectionItemData BackgroundSelectionItemData { get; }
        ISelectMindMapBackgroundPanelController MindMapBackgroundPanelController { get; }

        void OnBeforeViewClosed();
    }
#pragma warning restore
}
