/*
 * Popup view whose Close fires the animator's Close trigger and marks IsClosing, leaving the
 * actual close to OnCloseAnimationFinished; Initialize rebinds the animator.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
    [RequireComponent(typeof(Animator))]
    public abstract class AnimatedPopupView : PopupView
    {
        public override void Initialize()
        {
            CachedAnimator.Rebind();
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
