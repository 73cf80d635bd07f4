/*
 * Serializable settings for one tutorial notification: the user action that marks it done, the
 * localization key of its text, the saved-flag key and the premium feature it requires.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.Utils;

namespace Scripts.MindMap
{
    [Serializable]
    public class TutorialNotificationData
    {
        public UserAction NotificationType;

        public string NotificationText;

        public string PlayerPrefsKey;

        public PremiumFeatureType PremiumFeatureType;
    }
}
