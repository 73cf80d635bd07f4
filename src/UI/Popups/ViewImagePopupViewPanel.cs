/*
 * Orientation-specific panel for the image popup; activating it reparents the view's background
 * into this panel's background slot.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class ViewImagePopupViewPanel : PopupPanel<ViewImagePopupView>
    {
        [SerializeField]
        private RectTransform _backgroundRectTransform = default;

        public override void Activate(ViewImagePopupView view)
        {
            Reparent(view.BackgroundRectTransform, _backgroundRectTransform);
        }
    }
}
