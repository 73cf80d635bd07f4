// Stand-in for the in-app billing library's Java BillingManager (stubs/Android): answers unpaid. No purchase exists and every purchase flow is cancelled by the user, unless a test's own stand-in-only call (ApprovePurchase, MakePurchase) buys; answers go back through UnitySendMessage.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Android
{
    public sealed class BillingManager
    {
        private const string ResponseCodeUserCancelled = "1";

        private static readonly Dictionary<string, string> s_ownedPurchases = new Dictionary<string, string>();
        private static readonly HashSet<string> s_approvedProducts = new HashSet<string>();
        private static string s_callbackGameObjectName;
        private static BillingManager s_instance;
        private static int s_orderCount;

        /// <summary>Stand-in-only: every purchase flow the app started (product id), in order.</summary>
        public static readonly List<string> PurchaseFlows = new List<string>();

        private bool _isInitialized;

        public static void SetCallbackGameObjectName(string gameObjectName)
        {
            s_callbackGameObjectName = gameObjectName;
        }

        public static BillingManager GetInstance()
        {
            return s_instance ?? (s_instance = new BillingManager());
        }

        /// <summary>Connects to the store, then reports the purchases the user owns.</summary>
        public void Init(string publicKey)
        {
            _isInitialized = true;
            Send("android_call_OnBillingInitialized", string.Empty);
            QueryPurchases();
        }

        public void QueryPurchases()
        {
            foreach (string purchaseJson in new List<string>(s_ownedPurchases.Values))
            {
                Send("android_call_OnHandlePurchase", purchaseJson);
            }
        }

        /// <summary>The store has no product details to give here.</summary>
        public void FetchProductsInfo(string productType, string productIds)
        {
        }

        public void InitiatePurchaseFlow(string productId, string productType)
        {
            PurchaseFlows.Add(productId);
            if (s_approvedProducts.Remove(productId))
            {
                MakePurchase(productId);
            }
            else
            {
                Send("android_call_OnPurchaseFailed", ResponseCodeUserCancelled);
            }
        }

        public void UpgradeSubscription(string productId, string productToReplace)
        {
            PurchaseFlows.Add(productId);
            if (s_approvedProducts.Remove(productId))
            {
                s_ownedPurchases.Remove(productToReplace);
                MakePurchase(productId);
            }
            else
            {
                Send("android_call_OnPurchaseFailed", ResponseCodeUserCancelled);
            }
        }

        /// <summary>Stand-in-only: the user will buy productId in the next purchase flow the app starts for it.</summary>
        public static void ApprovePurchase(string productId)
        {
            s_approvedProducts.Add(productId);
        }

        /// <summary>Stand-in-only: the user buys productId now; once billing is initialized the app hears of it as of a real purchase.</summary>
        public static void MakePurchase(string productId)
        {
            s_orderCount++;
            JObject purchase = new JObject
            {
                ["orderId"] = "order-" + s_orderCount,
                ["productId"] = productId,
                ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["purchaseState"] = 0,
                ["purchaseToken"] = Guid.NewGuid().ToString("N"),
                ["autoRenewing"] = true
            };
            s_ownedPurchases[productId] = purchase.ToString();
            if (s_instance != null && s_instance._isInitialized)
            {
                Send("android_call_OnPurchaseSuccess", string.Empty);
                s_instance.QueryPurchases();
            }
        }

        /// <summary>Stand-in-only: the store forgets all purchases, approvals and flows.</summary>
        public static void Reset()
        {
            s_ownedPurchases.Clear();
            s_approvedProducts.Clear();
            PurchaseFlows.Clear();
            s_instance = null;
            s_callbackGameObjectName = null;
        }

        private static void Send(string methodName, string message)
        {
            if (s_callbackGameObjectName != null)
            {
                UnityPlayer.UnitySendMessage(s_callbackGameObjectName, methodName, message);
            }
        }
    }
}
