/*
 * Keeps the user's flags, counters, ids, a file path, a remaining time and a date in Unity's
 * PlayerPrefs, each property under its own fixed string key. Booleans are stored with SetInt as 1
 * or 0, and only a stored 1 reads as true. Ints, the float and the strings use PlayerPrefs' own
 * types, and the date is stored as the text of its ToBinary value. A key that was never saved
 * reads as a default: false (true for IsMobileDataRequestNeeded), 0, null or DateTime.MinValue.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Scripts.Utils
{
    /// <summary>
    /// The user's settings and counters, kept in PlayerPrefs so they last from session to session.
    /// Each write is saved at once.
    /// </summary>
    public static class UserSaveDataManager
    {
        /// <summary>
        /// These strings are the names PlayerPrefs stores values under. If one is changed, values
        /// saved under the old name are no longer read, and the property falls back to its default.
        /// </summary>
        private const string IsMobileDataRequestNeededKey = "IsMobileDataRequestNeeded";
        private const string IsMobileDataAllowedKey = "IsMobileDataAllowed";
        private const string IsConsentGrantedEarlierKey = "IsConsentGrantedEarlier";
        private const string IsMotionTrackingEnabledKey = "IsMotionTrackingEnabled";
        private const string UseSimplifiedNodeRadialMenuKey = "UseSimplifiedNodeRadialMenu";
        private const string IsCloudySkyboxSelectedKey = "IsCloudySkyboxSelected";
        private const string IsCosmicSkyboxSelectedKey = "IsCosmicSkyboxSelected";
        private const string IsStarsSkyboxSelectedKey = "IsStarsSkyboxSelected";
        private const string IsArCameraEnabledKey = "IsArCameraEnabled";
        private const string IsAppRatedKey = "IsAppRated";
        private const string SessionsNumberKey = "SessionsNumber";
        private const string ErrorSessionsNumberKey = "ErrorSessionsNumber";
        private const string FirstTimeFlowTimesKey = "FirstTimeFlowTimes";
        private const string UserRateAppEngagementTimesKey = "UserRateAppEngagementTimes";
        private const string UnlockPremiumFeaturesTimeLeftKey = "UnlockPremiumFeaturesTimeLeft";
        private const string UserIdKey = "UserId";
        private const string UserStoreRatingPopupGroupKey = "UserStoreRatingPopupGroup";
        private const string OpenedMindMapFilePathKey = "OpenedMindMapFilePath";
        private const string LastRateAppEngagementDateTimeKey = "LastRateAppEngagementDateTime";

        /// <summary>
        /// True until the user answers the mobile data question with "don't ask again".
        /// </summary>
        public static bool IsMobileDataRequestNeeded
        {
            // The default here is true, so GetInt returns 1 for a key that was never saved. This
            // property reads true until something saves false.
            get { return ReadBool(IsMobileDataRequestNeededKey, true); }
            set { Save(IsMobileDataRequestNeededKey, value); }
        }

        public static bool IsMobileDataAllowed
        {
            get { return ReadBool(IsMobileDataAllowedKey); }
            set { Save(IsMobileDataAllowedKey, value); }
        }

        public static bool IsConsentGrantedEarlier
        {
            get { return ReadBool(IsConsentGrantedEarlierKey); }
            set { Save(IsConsentGrantedEarlierKey, value); }
        }

        public static bool IsMotionTrackingEnabled
        {
            get { return ReadBool(IsMotionTrackingEnabledKey); }
            set { Save(IsMotionTrackingEnabledKey, value); }
        }

        public static bool UseSimplifiedNodeRadialMenu
        {
            get { return ReadBool(UseSimplifiedNodeRadialMenuKey); }
            set { Save(UseSimplifiedNodeRadialMenuKey, value); }
        }

        public static bool IsCloudySkyboxSelected
        {
            get { return ReadBool(IsCloudySkyboxSelectedKey); }
            set { Save(IsCloudySkyboxSelectedKey, value); }
        }

        public static bool IsCosmicSkyboxSelected
        {
            get { return ReadBool(IsCosmicSkyboxSelectedKey); }
            set { Save(IsCosmicSkyboxSelectedKey, value); }
        }

        public static bool IsStarsSkyboxSelected
        {
            get { return ReadBool(IsStarsSkyboxSelectedKey); }
            set { Save(IsStarsSkyboxSelectedKey, value); }
        }

        public static bool IsArCameraEnabled
        {
            get { return ReadBool(IsArCameraEnabledKey); }
            set { Save(IsArCameraEnabledKey, value); }
        }

        public static bool IsAppRated
        {
            get { return ReadBool(IsAppRatedKey); }
            set { Save(IsAppRatedKey, value); }
        }

        public static int SessionsNumber
        {
            get { return PlayerPrefs.GetInt(SessionsNumberKey, 0); }
            // An int value resolves to the private Save(string, int) overload, which stores the
            // number itself rather than a 1 or 0.
            set { Save(SessionsNumberKey, value); }
        }

        public static int ErrorSessionsNumber
        {
            get { return PlayerPrefs.GetInt(ErrorSessionsNumberKey, 0); }
            set { Save(ErrorSessionsNumberKey, value); }
        }

        public static int FirstTimeFlowTimes
        {
            get { return PlayerPrefs.GetInt(FirstTimeFlowTimesKey, 0); }
            set { Save(FirstTimeFlowTimesKey, value); }
        }

        public static int UserRateAppEngagementTimes
        {
            get { return PlayerPrefs.GetInt(UserRateAppEngagementTimesKey, 0); }
            set { Save(UserRateAppEngagementTimesKey, value); }
        }

        /// <summary>
        /// Seconds of temporary premium left when the app last paused or quit.
        /// </summary>
        public static float UnlockPremiumFeaturesTimeLeft
        {
            get { return PlayerPrefs.GetFloat(UnlockPremiumFeaturesTimeLeftKey, 0f); }
            set
            {
                // No Save overload takes a float, so this setter writes the value and flushes it
                // itself.
                PlayerPrefs.SetFloat(UnlockPremiumFeaturesTimeLeftKey, value);
                PlayerPrefs.Save();
            }
        }

        public static string UserId
        {
            // If null is assigned, Save(string, string) deletes the key, so later reads give null
            // again, as for a user id that was never set.
            get { return ReadString(UserIdKey); }
            set { Save(UserIdKey, value); }
        }

        public static string UserStoreRatingPopupGroup
        {
            get { return ReadString(UserStoreRatingPopupGroupKey); }
            set { Save(UserStoreRatingPopupGroupKey, value); }
        }

        public static string OpenedMindMapFilePath
        {
            get { return ReadString(OpenedMindMapFilePathKey); }
            set { Save(OpenedMindMapFilePathKey, value); }
        }

        /// <summary>
        /// DateTime.MinValue until the first engagement is saved.
        /// </summary>
        public static DateTime LastRateAppEngagementDateTime
        {
            get
            {
                long binary;
                // ReadString gives null for a date that was never saved; TryParse then fails and
                // the getter returns MinValue. Any stored text that is not a whole number also
                // gives MinValue.
                string value = ReadString(LastRateAppEngagementDateTimeKey);
                // The invariant culture here matches the one used when writing, so reading and
                // writing agree whatever the device's culture.
                return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out binary)
                    ? DateTime.FromBinary(binary)
                    : DateTime.MinValue;
            }
            // PlayerPrefs has no 64-bit integer type, so the long from ToBinary is kept as text.
            // ToBinary keeps the DateTime's Kind, and FromBinary gives it back.
            set { Save(LastRateAppEngagementDateTimeKey, value.ToBinary().ToString(CultureInfo.InvariantCulture)); }
        }

        public static void Save(string key, bool value)
        {
            // True is stored as 1 and false as 0. ReadBool treats only 1 as true, so these two
            // values round-trip exactly.
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A null value deletes the key, so ReadString gives null for it afterwards.
        /// </summary>
        public static void Save(string key, string value)
        {
            // A null value removes the key rather than storing anything, which is what makes
            // ReadString give null for it again.
            if (value == null)
            {
                PlayerPrefs.DeleteKey(key);
            }
            else
            {
                PlayerPrefs.SetString(key, value);
            }
            // The flush runs on both branches, so a deletion is written out just as a new value
            // is.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// This one-argument form defaults to false, as every bool property except
        /// IsMobileDataRequestNeeded expects.
        /// </summary>
        public static bool ReadBool(string key)
        {
            return ReadBool(key, false);
        }

        /// <summary>
        /// Null for a key that was never saved.
        /// </summary>
        public static string ReadString(string key)
        {
            // HasKey separates a key that was never saved, which gives null, from a key saved with
            // any string.
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
        }

        private static void Save(string key, int value)
        {
            // This overload is private, so outside code can store only bools and strings under
            // arbitrary keys.
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        private static bool ReadBool(string key, bool defaultValue)
        {
            // With defaultValue true, a missing key gives GetInt(key, 1), so 1 == 1 and the result
            // is true. A saved false gives 0, which reads false. Any other stored number, such as
            // 2, also reads false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }
    }
}
