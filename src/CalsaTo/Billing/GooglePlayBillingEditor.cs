/*
 * Simulates the billing service without a device. Init marks the service ready at once and invents
 * a product for each registered subscription id. Purchases are stored only in memory and reported
 * through the same events as on Android, so they disappear when the object does.
 */
using System.Collections.Generic;

namespace Scripts.CalsaTo.Billing
{
    public class GooglePlayBillingEditor : GooglePlayBillingBase
    {
        public override void Init(string publicKey)
        {
            // The initialized event fires before the fake products are created, so GetProduct
            // returns null inside a handler of that event.
            _isInitialized = true;
            DispatchOnInitialized();

            // Generate fake products

            foreach (var subscriptionId in _subscriptionIds)
            {
                // For an id "pro" this yields the title "pro title" and the price "pro UAH".
                var product = new GooglePlayProduct
                {
                    productId = subscriptionId,
                    description = "Description " + subscriptionId,
                    price = subscriptionId + " UAH",
                    title = subscriptionId + " title"
                };

                _productsById[product.productId] = product;
            }
        }

        protected override void QueryPurchases()
        {
        }

        public override void PurchaseSubscription(string productId)
        {
            if (_purchasesByProductId.ContainsKey(productId))
            {
                Log("Can't purchase product with id " + productId + " because it's already purchased.");
                return;
            }

            var purchase = new GooglePlayPurchase
            {
                productId = productId
            };

            _purchasesByProductId[productId] = purchase;

            DispatchOnHandlePurchase(purchase);
        }

        /// <summary>
        /// The old entry is removed and then the new product is bought. The log is informational
        /// only, and the upgrade goes ahead even when the replaced product was not owned.
        /// </summary>
        public override void UpgradeSubscription(string productId, string productToReplace)
        {
            if (!_purchasesByProductId.ContainsKey(productToReplace))
            {
                Log("Can't upgrade product with id " + productToReplace);
            }

            _purchasesByProductId.Remove(productToReplace);
            PurchaseSubscription(productId);
        }

        protected override void FetchProductDetails(string productType, string productIds)
        {
        }

        protected override void Log(string message)
        {
            UnityEngine.Debug.Log("[Google IAP Editor] " + message);
        }
    }
}
