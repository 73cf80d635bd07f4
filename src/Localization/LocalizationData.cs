/*
 * Stores one language and region's localized strings as Keys and Values arrays inside a
 * ScriptableObject asset.
 */
using UnityEngine;

namespace Scripts.Localization
{
    public class LocalizationData : ScriptableObject
    {
        public string Language;
        public string Region;
        public string[] Keys;
        public string[] Values;
    }
}
