using System;
using UnityEngine;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Defines promo codes which include features for free promotions.
    /// </summary>
    [Serializable]
    [PreferBinarySerialization]
    public class PromoCode
    {
        /// <summary>
        /// For now I have not decided yet if we have more than one promo code active and if so - how these promo codes
        /// will be related to each other. This is something we can reconsider and remove if I see that even one promo
        /// code is redundant.
        /// </summary>
        public string Id;
        /// <summary>
        /// The code user should enter to unlock the features.
        /// </summary>
        public string Code;
        /// <summary>
        /// The localized string of the popup where user can enter the promo code.
        /// </summary>
        public string ActivatePromoCodeLocalizationKey;
        /// <summary>
        /// The link where user can get the promo code.
        /// </summary>
        public string GetPromoCodeUrl;
        
        /// <summary>
        /// A deprecated code can no longer be activated, but an activation saved earlier still
        /// counts in IsPromoCodeActivated.
        /// </summary>
        public bool IsDeprecated;
    }
}
