/*
 * Holds the shared state and events for the subscription billing services, leaving the platform
 * calls abstract for the Android and editor subclasses. Callers register subscription ids before
 * Init, and subclasses then fill the product and purchase dictionaries. The protected dispatch
 * helpers raise the public events. IsPurchased and GetProduct only read these dictionaries, so
 * they reflect whatever a subclass last stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.Utils;

namespace Scripts.CalsaTo.Billing
{
    public abstract class GooglePlayBillingBase : MonoBehaviour, IService
    {
        protected bool _isInitialized;
        public event Action OnInitializedEvent;
        public event Action<GooglePlayPurchase> OnHandlePurchaseEvent;
        public event Action OnPurchaseFailedEvent;

        /// <summary>
        /// Keyed by product id. The mere presence of a key counts as purchased, whatever the
        /// entry's purchaseState.
        /// </summary>
        protected readonly Dictionary<string, GooglePlayPurchase> _purchasesByProductId = new Dictionary<string, GooglePlayPurchase>();
        protected readonly Dictionary<string, GooglePlayProduct> _productsById = new Dictionary<string, GooglePlayProduct>();
        /// <summary>
        /// Subclasses read this list when initialization completes to fetch or fake product
        /// details, so it must be filled before then.
        /// </summary>
        protected readonly List<string> _subscriptionIds = new List<string>();

        public bool IsInitialized { get { return _isInitialized; } }

        public GooglePlayProduct GetProduct(string productId)
        {
            GooglePlayProduct result;
            // TryGetValue leaves result null for an unknown id, so callers get null rather than an
            // exception.
            _productsById.TryGetValue(productId, out result);

            return result;
        }

        public void AddSubscriptionProduct(string productId)
        {
            _subscriptionIds.Add(productId);
        }

        public abstract void Init(string publicKey);
        protected abstract void QueryPurchases();

        public abstract void PurchaseSubscription(string productId);

        public abstract void UpgradeSubscription(string productId, string productToReplace);

        public bool IsPurchased(string productId)
        {
            return _purchasesByProductId.ContainsKey(productId);
        }

        #region Dispatchers
        protected void DispatchOnInitialized()
        {
            if (OnInitializedEvent != null)
                OnInitializedEvent();
        }
        protected void DispatchOnHandlePurchase(GooglePlayPurchase purchase)
        {
            if (OnHandlePurchaseEvent != null)
                OnHandlePurchaseEvent(purchase);
        }
        protected void DispatchOnPurchaseFailed()
        {
            if (OnPurchaseFailedEvent != null)
                OnPurchaseFailedEvent();
        }
        #endregion

        protected abstract void FetchProductDetails(string productType, string productIds);

        protected abstract void Log(string message);

        /// <summary>
        /// Returns the runtime subclass type, not GooglePlayBillingBase.
        /// </summary>
        public Type ServiceType
        {
            get { return GetType(); }
        }
    }
}
