/*
 * Stick-to-camera menu controller: exposes a target position and camera transform, accepts
 * total-translation updates, and confirms the replacement.
 */
using UnityEngine;

namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface IStickToCameraMenuController : IMenuController
    {
        Vector3 TargetPosition { get; }
        Transform CameraTransform { get; }

        void OnConfirmReplacement();
        void OnViewInitialized();

        void OnUpdatePosition(Vector3 totalTranslation);
    }
#pragma warning restore
}
