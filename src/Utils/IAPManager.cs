/*
 * Wraps a Google Play billing service for the rest of the app. Awake resolves the implementation
 * from ServiceLocator and forwards its purchase, failure and initialization events through this
 * component's own events. Purchases and upgrades are skipped until the billing reports
 * IsInitialized, and before then purchase checks return false and product lookups return null.
 */
using System;
using UnityEngine;
using Scripts.CalsaTo.Billing;

namespace Scripts.Utils
{
    public class IAPManager : MonoBehaviour
    {
        [SerializeField]
        private Holder _holder;

        private GooglePlayBillingBase _googlePlayBilling;

        public event Action<GooglePlayPurchase> OnPurchasedEvent;
        public event Action OnPurchaseFailedEvent;
        public event Action OnInitializedEvent;

        /// <summary>
        /// Reads through to the billing object, so accessing it before Awake has run throws a
        /// NullReferenceException.
        /// </summary>
        public bool IsInitialized => _googlePlayBilling.IsInitialized;

        protected void Awake()
        {
            // In the Unity editor the editor billing variant is resolved instead of the device
            // one; both are used through GooglePlayBillingBase.
            _googlePlayBilling = Application.isEditor ? ServiceLocator.Resolve<GooglePlayBillingEditor>() : ServiceLocator.Resolve<GooglePlayBilling>();

            _googlePlayBilling.OnHandlePurchaseEvent += OnHandlePurchase;
            _googlePlayBilling.OnInitializedEvent += OnInitialized;
            _googlePlayBilling.OnPurchaseFailedEvent += OnPurchaseFailed;
        }

        public void Initialize()
        {
            Log.Message("Initializing Google Play");
            _googlePlayBilling.Init(_holder.GooglePlayPublicKey);
        }

        public void RegisterProduct(string productId)
        {
            Log.Message("Registering product with id: " + productId);

            // Registration is passed on without an IsInitialized check, unlike the purchase calls.
            _googlePlayBilling.AddSubscriptionProduct(productId);
        }

        public bool IsPurchased(string productId)
        {
            return IsInitialized && _googlePlayBilling.IsPurchased(productId);
        }

        public void PurchaseProduct(string productId)
        {
            // Before initialization the request is dropped without logging or raising
            // OnPurchaseFailedEvent.
            if (!IsInitialized) return;

            Log.Message("Purchase product: " + productId);

            _googlePlayBilling.PurchaseSubscription(productId);
        }

        public void UpgradeSubscription(string productId, string productToReplace)
        {
            if (!IsInitialized) return;

            Log.Message($"Upgrade subscription product: {productId} replace: {productToReplace}");

            _googlePlayBilling.UpgradeSubscription(productId, productToReplace);
        }

        private void OnHandlePurchase(GooglePlayPurchase googlePlayPurchase)
        {
            if (OnPurchasedEvent != null)
            {
                OnPurchasedEvent(googlePlayPurchase);
            }
        }

        private void OnPurchaseFailed()
        {
            if (OnPurchaseFailedEvent != null)
            {
                OnPurchaseFailedEvent();
            }
        }

        /// <summary>
        /// Logs the initialization before forwarding it to OnInitializedEvent subscribers.
        /// </summary>
        public void OnInitialized()
        {
            Log.Message("Initialized IAP");
            if (OnInitializedEvent != null)
            {
                OnInitializedEvent();
            }
        }

        public GooglePlayProduct GetProduct(string productId)
        {
            return IsInitialized ? _googlePlayBilling.GetProduct(productId) : null;
        }
    }
}
