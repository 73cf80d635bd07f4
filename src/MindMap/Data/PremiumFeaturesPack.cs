using System;
using System.Collections.Generic;
using Scripts.MindMap.Layout;
using UnityEngine;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Defines a pack of free premium features. We may change features of the pack over time so this object is defined
    /// in the script instead of ScriptableObject configuration. ProductIds can also be changed but if we want to keep
    /// old unlocking working for the previous versions of the app we need to preserve the products ids.
    /// </summary>
    [Serializable]
    public class PremiumFeaturesPack
    {
        /// <summary>
        /// Order is used to sort packs in popups. Unused for now.
        /// </summary>
        public int OrderId;
        /// <summary>
        /// No idea why it is public so it stays public for backward compatibility.
        /// </summary>
        public string AndroidProductId;
        /// <summary>
        /// If we have to change Android product id we can add the previous id here.
        /// </summary>
        public string[] DeprecatedProductIds;
        /// <summary>
        /// Name of the pack is localized and can be changed overtime.
        /// </summary>
        public string Name;
        /// <summary>
        /// Color is used to colorize the pack. Currently it is not used by any popup.
        /// </summary>
        public Color Color;
        /// <summary>
        /// The list of features that pack unlocks. If it is changed the model of restoring purchases should be changed
        /// accordingly.
        /// Instead of restoring features by product id we need to check if at least one equal feature is purchased.
        /// </summary>
        public List<PremiumFeatureType> PremiumFeaturesIncluded;
    }
}
