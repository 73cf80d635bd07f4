using System;
using System.Collections.Generic;
using Scripts.Native;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// This object is responsible for activating promo codes and asking user to get them.
    /// </summary>
    [PreferBinarySerialization]
    public class PromoCodeManager : MonoBehaviour
    {
        /// <summary>
        /// If the player was requested to activate a promo code from the store, the system can generate an event when the app is switched to.
        /// </summary>
        public event Action<PromoCode> OnPromoCodeActivatedFromOutsideAppEvent; 
        
        /// <summary>
        /// Promo codes are anchored to scene preloaded object because they are used by Popups.
        /// </summary>
        [SerializeField] 
        private PromoCode[] _promoCodes;

        /// <summary>
        /// Both maps are filled once in Awake; a duplicate Id or Code silently overwrites the
        /// earlier entry, so the last one in the array wins.
        /// </summary>
        private readonly Dictionary<string, PromoCode> _promoCodesById = new Dictionary<string, PromoCode>(); 
        private readonly Dictionary<string, PromoCode> _promoCodeByCode = new Dictionary<string, PromoCode>();
        
        private void Awake()
        {
            foreach (var promoCode in _promoCodes)
            {
                // A null Id or Code throws here and stops the rest of the promo codes from being
                // indexed.
                _promoCodesById[promoCode.Id] = promoCode;
                _promoCodeByCode[promoCode.Code] = promoCode;
            }
        }

        private void Start()
        {
            // Start covers a code passed in at launch; OnApplicationPause covers one passed in
            // while the app was in the background.
            if (NativeUtils.IsPromoCodeRequested)
            {
                CheckIfPromoCodeWasRequested();
            }
        }

        public bool IsPromoCodeExists(string id)
        {
            return _promoCodesById.ContainsKey(id);
        }

        public PromoCode GetPromoCode(string id)
        {
            return _promoCodesById.TryGetValue(id, out var promoCode) ? promoCode : null;
        }
        
        public bool IsPromoCodeActivated(string id)
        {
            // Any non-empty saved value counts as activated; the stored code itself is not
            // compared again.
            return IsPromoCodeExists(id) && !string.IsNullOrEmpty(UserSaveDataManager.ReadString(GetPromoCodeSaveDataKey(id)));
        }

        /// <summary>
        /// Does not do any UI changes. To complete the activation the caller has to unlock the PremiumFeaturesIncluded.
        /// </summary>
        public bool ActivatePromoCode(string id, string code)
        {
            if (!_promoCodesById.TryGetValue(id, out var promoCode))
            {
                Log.Error($"Failed to activate promo code with id: {id}");
                return false;
            }

            // Code comparison is exact and case-sensitive.
            if (promoCode.IsDeprecated || promoCode.Code != code)
            {
                return false;
            }
            
            // The saved value is the code, so IsPromoCodeActivated sees a non-empty string
            // afterwards.
            UserSaveDataManager.Save(GetPromoCodeSaveDataKey(id), promoCode.Code);

            return true;
        }

        /// <summary>
        /// Example: id "spring" is stored under the key "promo_code_spring".
        /// </summary>
        private static string GetPromoCodeSaveDataKey(string id)
        {
            return "promo_code_" + id;
        }

        public void OpenRequestPromoCodeUrl(string id)
        {
            var promoCode = GetPromoCode(id);
            if (promoCode == null)
            {
                return;
            }
            
            Application.OpenURL(promoCode.GetPromoCodeUrl);
        }

        private void OnApplicationPause(bool pause)
        {
            if (!pause && NativeUtils.IsPromoCodeRequested)
            {
                CheckIfPromoCodeWasRequested();
            }
        }

        private void CheckIfPromoCodeWasRequested()
        {
            var requestedPromoCode = NativeUtils.RequestedPromoCode;
            // A code that matches none of the configured codes is left in place and is not
            // cleared.
            if (_promoCodeByCode.TryGetValue(requestedPromoCode, out var promoCode))
            {
                // A code that is already activated still raises the event, so listeners can unlock
                // features again without a second save.
                var requestActivationResult = IsPromoCodeActivated(promoCode.Id) ||
                                              ActivatePromoCode(promoCode.Id, requestedPromoCode);
                if (requestActivationResult && OnPromoCodeActivatedFromOutsideAppEvent != null)
                {
                    OnPromoCodeActivatedFromOutsideAppEvent(promoCode);
                }

                // Clearing happens even when activation failed, so a deprecated code is not
                // retried on every resume.
                NativeUtils.ClearRequestedPromoCode();
            }
        }
    }
}
