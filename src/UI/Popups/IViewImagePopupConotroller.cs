/*
 * Image viewing popup controller: the image texture, an edit action and a before-close hook.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IViewImagePopupConotroller : IPopupController
    {
        Texture2D Image { get; }

        void OnEditClicked();
        void OnBeforeViewClose();
    }
#pragma warning restore
}
