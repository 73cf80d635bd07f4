/*
 * Crop popup controller: the image, crop position and size as vectors, and cancel, confirm and
 * view-closed actions exposed as delegate properties.
 */
using System;
using UnityEngine;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface ICropImagePopupController : IPopupController
    {
        Texture2D Image { get; }
        Action OnCancelButtonClicked { get; }
        Action OnConfirmButtonClicked { get; }
        Action OnViewClosed { get; }
        Vector2 CropPosition { get; }
        Vector2 CropSize { get; }
    }
#pragma warning restore
}
