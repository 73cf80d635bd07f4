/*
 * Moves the mind map popup view's button scroll area under this panel's own scroll RectTransform
 * when the panel is activated.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class MindMapPopupPanel : PopupPanel<MindMapPopupView>
    {
        [SerializeField] private RectTransform _scrollRectTransform;
        public override void Activate(MindMapPopupView view)
        {
            Reparent(view.ButtonsScrollRectTransform, _scrollRectTransform);
        }
    }
}
