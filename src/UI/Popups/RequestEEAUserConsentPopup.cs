/*
 * Controller for the EEA user consent popup. Accept and decline record the choice with the consent
 * manager and ask the popups manager to close this popup. Purchase buys the first premium pack,
 * and learn more hands off to the consent manager. The constructor subscribes to pack purchases to
 * keep IsPurchaseButtonInterractable current, and the subscription is removed on Terminate or
 * before closing.
 */
using System.Linq;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.Utils;
using UniRx;

namespace Scripts.UI.Popups
{
    public class RequestEEAUserConsentPopup : IRequestEEAUserConsentPopupController
    {

        private readonly UserConsentManager _userConsentManager;
        private readonly PopupsManager _popupsManager;
        private readonly PremiumFeaturesManager _premiumFeaturesManager;

        public ReactiveProperty<bool> IsPurchaseButtonInterractable { get; private set; }

        private readonly PremiumFeaturesPack _premiumFeaturesPack;

        public RequestEEAUserConsentPopup()
        {
            _userConsentManager = ServiceLocator.Resolve<UserConsentManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
            // First() throws if the manager has no packs; this popup deals only with the first
            // one.
            _premiumFeaturesPack = _premiumFeaturesManager.PremiumFeaturePacks.First();

            // Starts interactable only while that pack is still locked.
            IsPurchaseButtonInterractable = new ReactiveProperty<bool>(!_premiumFeaturesManager.IsPackUnlocked(_premiumFeaturesPack));
            
            _premiumFeaturesManager.OnPremiumPackPurchased += OnPremiumPurchased;
        }
        
        public Popups PopupType
        {
            get { return Popups.RequestEEAUserConsent; }
        }
        
        public PopupView View { get; set; }

        public string PopupName { get { return "Request EEA User Consent"; } }

        public void Terminate()
        {
            // Terminate and OnBeforePopupClosed both unsubscribe; removing a handler that is
            // already gone does nothing, so calling both is harmless.
            _premiumFeaturesManager.OnPremiumPackPurchased -= OnPremiumPurchased;
        }

        public void OnAccept()
        {
            _userConsentManager.SetConsentGranted();
            _popupsManager.RequestClose(this);
        }

        public void OnDecline()
        {
            _userConsentManager.SetConsentRevoked();
            _popupsManager.RequestClose(this);
        }

        public void OnPurchase()
        {
            _premiumFeaturesManager.PurchaseFeaturesPack(_premiumFeaturesPack);
        }

        public void OnLearnMore()
        {
            _userConsentManager.RedirectUserToDataUsageExplanationPage();
        }

        public void OnBeforePopupClosed()
        {
            _premiumFeaturesManager.OnPremiumPackPurchased -= OnPremiumPurchased;
        }

        /// <summary>
        /// The purchased pack argument is ignored, and any purchase triggers a fresh check of the
        /// first pack.
        /// </summary>
        private void OnPremiumPurchased(PremiumFeaturesPack obj)
        {
            IsPurchaseButtonInterractable.Value = !_premiumFeaturesManager.IsPackUnlocked(_premiumFeaturesPack);
        }
    }
}
