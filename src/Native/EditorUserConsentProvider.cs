/*
 * Consent provider that only logs the publisher id, then reports itself initialized with the user
 * counted as inside the EEA.
 */
using UnityEngine;

namespace Scripts.Native
{
    public class EditorUserConsentProvider : UserConsentProviderBase
    {
        public override bool IsInitialized { get; protected set; }

        public override bool IsUserInEea { get; protected set; }

        public EditorUserConsentProvider()
        {
        }

        public override void Init(string publishedId)
        {
            Debug.Log ("initialize EditorUserConsentProvider with publisher id: " + publishedId);
            
            IsInitialized = true;
            IsUserInEea = true;
        }
    }
}
