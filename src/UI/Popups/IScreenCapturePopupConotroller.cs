/*
 * Screen capture popup controller with a save action and a settable transparency flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IScreenCapturePopupConotroller : IPopupController
    {
        void OnSaveClicked();

        bool IsTransparentSelected { get; set; }
    }
#pragma warning restore
}
