using System;

namespace Scripts.CalsaTo.Billing
{
    /// <summary>
    /// Filled by JsonUtility, so the public field names must equal the JSON keys.
    /// </summary>
    [Serializable]
    public class GooglePlayPurchase
    {
        public string orderId; // A unique order identifier for the transaction.
        public string packageName; // The application package from which the purchase originated.
        public string productId; // An ID that uniquely identifies a product.
        public long purchaseTime; // The time the product was purchased, in milliseconds since the epoch (Jan 1, 1970).
        /// <summary>
        /// Kept as the raw integer from the JSON.
        /// </summary>
        public int purchaseState; // The purchase state of the order.
        public string purchaseToken; // A token that uniquely identifies a purchase for a given item and user pair.
        public bool autoRenewing; // Whether the subscription renews automatically.
    }
}
