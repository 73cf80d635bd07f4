/*
 * Adds an animated close to the orientation-adjusting popup view. Close only fires the animator's
 * Close trigger and sets IsClosing; the real base close runs later in OnCloseAnimationFinished.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
    [RequireComponent(typeof(Animator))]
    public abstract class AnimatedOrientationAdjustingPopupView<TPopupView, TPopupPanel>
        : OrientationAdjustingPopupView<TPopupView, TPopupPanel>
        where TPopupView : PopupView
        where TPopupPanel : PopupPanel<TPopupView>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Rebinding and clearing a leftover Close trigger keeps a reused view from replaying
            // its closing animation when it opens.
            CachedAnimator.Rebind();
            CachedAnimator.ResetTrigger("Close");
        }

        public override void Close()
        {
            StartClosing();
        }

        private void StartClosing()
        {
            CachedAnimator.SetTrigger("Close");
            IsClosing = true;
        }

        private void OnCloseAnimationFinished()
        {
            base.Close();
        }
    }
}
