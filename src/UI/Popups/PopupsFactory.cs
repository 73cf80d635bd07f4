/*
 * Abstract factory for the controllers of the premium packs popup and the premium feature popup.
 * Each method takes the popup it was opened from, which defaults to Popups.None.
 */
using Scripts.MindMap.Data;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public abstract class PopupsFactory : MonoBehaviour
    {
        public abstract IPopupController CreatePremiumPacksPopup(Popups openedFrom = Popups.None);
        public abstract IPopupController CreatePremiumFeaturePopup(PremiumFeatureType featureToShow, Popups openedFrom = Popups.None);
    }
}
