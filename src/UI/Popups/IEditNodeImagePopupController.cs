/*
 * Node image popup controller: close, crop-edit, add and delete actions, a crop-enabled flag, and
 * the cropped texture.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IEditNodeImagePopupController : IPopupController
    {
        void OnClose();

        void OnEditCrop();
        void OnAddNewImage();
        void OnDeleteImage();

        bool IsCropEnabled { get; }
        Texture CroppedImage { get; }
    }
#pragma warning restore
}
