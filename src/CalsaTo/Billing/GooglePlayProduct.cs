/*
 * A serializable record that JsonUtility fills from one product-details JSON string; the billing
 * services store these records by productId.
 */
using System;

namespace Scripts.CalsaTo.Billing
{
    [Serializable]
    public class GooglePlayProduct
    {
        public string productId;
        public string type;

        public string price;
        public long price_amount_micros;
        public string price_currency_code;

        public string subscriptionPeriod;

        public string title;
        public string description;
    }
}
