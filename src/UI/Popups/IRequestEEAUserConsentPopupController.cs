/*
 * Consent popup controller: accept, decline, purchase, learn-more and before-close callbacks, plus
 * an observable reactive flag for purchase button interactivity.
 */
using UniRx;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IRequestEEAUserConsentPopupController : IPopupController
    {
        void OnAccept();
        void OnDecline();
        void OnPurchase();
        void OnLearnMore();
        void OnBeforePopupClosed();

        ReactiveProperty<bool> IsPurchaseButtonInterractable { get; }
    }
#pragma warning restore
}
