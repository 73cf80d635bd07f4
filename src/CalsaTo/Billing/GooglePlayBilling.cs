/*
 * Connects the billing base class to a native Android billing library through Unity's Java
 * interop, so it works only in an Android player at runtime and disables itself everywhere else.
 * Awake renames the game object and registers that name with the Java class, then keeps the Java
 * singleton. The android_call_ methods are the entry points the Java side reaches through that
 * object name. Init starts the library; once it reports readiness, subscription details are
 * requested, and each product or purchase then arrives as a JSON string that is parsed into the
 * base class dictionaries. Resuming the app clears purchases and queries them again.
 */
using UnityEngine; // Debug

namespace Scripts.CalsaTo.Billing
{
    public class GooglePlayBilling : GooglePlayBillingBase
    {
        /// <summary>
        /// Product type string passed to the Java library for both purchase flows and detail
        /// fetches.
        /// </summary>
        private const string ProductTypeSubscription = "subs";

        private const string AndroidCallbacksGameObjectName = "GooglePlayBillingService";

        private const int PurchaseErrorUserCancelled = 1;

        /// <summary>
        /// Set only on the Android path of Awake, and every platform call below goes through it, so
        /// those calls assume that Awake took that path.
        /// </summary>
        private AndroidJavaObject _billingManager;

        protected void Awake()
        {
            // Only enable this service in case it's a android player at runtime

            if (!Application.isPlaying || Application.platform != RuntimePlatform.Android)
            {
                // Disable this component and return

                enabled = false;

                return;
            }

            // The game object is required to have this name, otherwise the Java components won't be able to connect to it.

            gameObject.name = AndroidCallbacksGameObjectName;

            // Get the billing manager instance

            using (var jc = new AndroidJavaClass("calsato.iaplibrary.BillingManager"))
            {
                // The callback name is registered before the instance is fetched. The using block
                // disposes only the class handle; the instance is kept until OnDestroy.
                jc.CallStatic("SetCallbackGameObjectName", AndroidCallbacksGameObjectName);
                _billingManager = jc.CallStatic<AndroidJavaObject>("GetInstance");
            }
        }

        /// <summary>
        /// Unity passes false when the app resumes. Purchases are then rebuilt from scratch, so
        /// IsPurchased reports false until the query's callbacks fill the dictionary again.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                // No query is sent before the native library has reported initialization.
                if (IsInitialized)
                {
                    _purchasesByProductId.Clear();
                    QueryPurchases();
                }
            }
        }

        protected void OnDestroy()
        {
            if (_billingManager != null)
                _billingManager.Dispose();

            _purchasesByProductId.Clear();
        }

        public override void Init(string publicKey)
        {
            if (string.IsNullOrEmpty(publicKey))
            {
                Debug.LogError("Can't init Google Play Billing service, the public key is null or empty.");
            }

            // Initialize the billing library

            _billingManager.Call("Init", publicKey);
        }

        protected override void QueryPurchases()
        {
            // Query purchases

            _billingManager.Call("QueryPurchases");
        }

        public override void PurchaseSubscription(string productId)
        {
            // Start purchase flow

            _billingManager.Call("InitiatePurchaseFlow", productId, ProductTypeSubscription);
        }

        public override void UpgradeSubscription(string productId, string productToReplace)
        {
            // Initiate subscription upgrade flow

            _billingManager.Call("UpgradeSubscription", productId, productToReplace);
        }

        protected override void FetchProductDetails(string productType, string productIds)
        {
            // Fetch products info

            _billingManager.Call("FetchProductsInfo", productType, productIds);
        }

        protected override void Log(string message)
        {
            Debug.Log("[Google IAP] " + message);
        }

        #region Callbacks from native library.

        /// <summary>
        /// The flag is set before dispatch, so listeners already see IsInitialized as true. All
        /// registered ids then go out as one semicolon-joined string, so ids a and b become "a;b".
        /// Ids added after this point are not fetched.
        /// </summary>
        private void android_call_OnBillingInitialized()
        {
            Log("Initialized");

            // Dispatch initialized event

            _isInitialized = true;
            DispatchOnInitialized();

            // Fetch products info. This library supports only subscription type products.

            FetchProductDetails(ProductTypeSubscription, string.Join(";", _subscriptionIds.ToArray()));
        }

        private void android_call_OnPurchaseFailed(string responseCode)
        {
            Log("Purchase failed with code " + responseCode);

            DispatchOnPurchaseFailed();
        }

        /// <summary>
        /// Entries return only as the native side calls android_call_OnHandlePurchase again.
        /// </summary>
        private void android_call_OnPurchaseSuccess()
        {
            _purchasesByProductId.Clear();
        }

        /// <summary>
        /// JsonUtility fills only the fields that match GooglePlayPurchase. A later purchase with
        /// the same productId replaces the earlier entry, and every stored entry counts as owned in
        /// IsPurchased.
        /// </summary>
        private void android_call_OnHandlePurchase(string purchaseJson)
        {
            Log("Handling purchase " + purchaseJson);

            var purchase = JsonUtility.FromJson<GooglePlayPurchase>(purchaseJson);

            _purchasesByProductId[purchase.productId] = purchase;

            DispatchOnHandlePurchase(purchase);
        }

        private void android_call_OnFailedToQueryProducts(string responseCode)
        {
            Log("Failed to query products with code " + responseCode);
        }

        /// <summary>
        /// Each call carries one product's JSON, so the cache fills one product at a time, and
        /// GetProduct returns null for ids not yet received.
        /// </summary>
        private void android_call_OnProductDetailsFetched(string json)
        {
            Log("Received product details " + json);

            var product = JsonUtility.FromJson<GooglePlayProduct>(json);

            _productsById[product.productId] = product;
        }

        #endregion
    }
}
