/*
 * Schedules local engagement notifications when the app pauses or quits, and records which
 * tutorial-linked user actions have been done. Awake cancels the three engagement ids, indexes the
 * serialized tutorial entries by UserAction, and subscribes to user actions and to Firebase
 * messaging events, which are only logged. A user action whose tutorial entry is still available
 * is saved as used under its PlayerPrefsKey, which removes that entry from later scheduling.
 * SetupEngagementNotifications sends one notification per configured delay. Texts come first from
 * available tutorial entries, without repeats, and then from random regular texts. Each delay is
 * shifted into the configured daily window.
 */
using System;
using System.Collections.Generic;
using Firebase.Messaging;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
    public class NotificationsManager : MonoBehaviour, IService
    {
        /// <summary>
        /// The values match the loop index that SetupEngagementNotifications uses as the
        /// notification id. Awake cancels ids 0 to 2 only.
        /// </summary>
        private enum NotificationId
        {
            Engagement0 = 0,
            Engagement1,
            Engagement2
        }

        public Type ServiceType => GetType();

        /// <summary>
        /// Start of the allowed delivery window, in seconds from midnight. Only whole hours count,
        /// because GetNotifiactionDelay divides by 3600; for example, 32400 means 9:00.
        /// </summary>
        [SerializeField]
        [Tooltip("seconds")]
        private int _timeWindowFrom;
        /// <summary>
        /// End of the delivery window, in seconds from midnight. A scheduled time at or after this
        /// hour moves to the start hour of the next day.
        /// </summary>
        [SerializeField]
        [Tooltip("seconds")]
        private int _timeWindowTill;
        /// <summary>
        /// Delays in seconds from the moment of pausing or quitting. The length of this array sets
        /// how many notifications are sent.
        /// </summary>
        [SerializeField]
        [Tooltip("seconds")]
        private int[] _engagementNotificationDelays;

        /// <summary>
        /// Localization keys, picked at random with repeats possible once the tutorial entries run
        /// out.
        /// </summary>
        [SerializeField]
        private string[] _regularNotificationTexts;
        [SerializeField]
        private TutorialNotificationData[] _tutorialNotifications;

        [SerializeField]
        private string _notificationTitle;
        [SerializeField]
        private Color _notificationColor;

        /// <summary>
        /// Keyed by UserAction. If two serialized entries share an action, the last one wins.
        /// </summary>
        private readonly Dictionary<UserAction, TutorialNotificationData> _tutorialNoficationsDictionary =
            new Dictionary<UserAction, TutorialNotificationData>();

        private PremiumFeaturesManager _premiumFeaturesManager;
        private EventDispatcher _eventDispatcher;
        private LocalizationManager _localizationManager;

        protected void Awake()
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _eventDispatcher.OnUserAction += OnUserActionEvent;

            // Removes engagement notifications still pending from an earlier pause or quit. They
            // are scheduled again on the next pause or quit.
            NativeUtils.CancelNotification((int)NotificationId.Engagement0);
            NativeUtils.CancelNotification((int)NotificationId.Engagement1);
            NativeUtils.CancelNotification((int)NotificationId.Engagement2);

            foreach (var tutorialNotification in _tutorialNotifications)
            {
                _tutorialNoficationsDictionary[tutorialNotification.NotificationType] = tutorialNotification;
            }

            //Catch firebase token and message received events
            FirebaseMessaging.TokenReceived += OnFirebaseTokenReceived;
            FirebaseMessaging.MessageReceived += OnCloudMessageReceived;
        }

        private void OnCloudMessageReceived(object sender, MessageReceivedEventArgs messageReceivedEventArgs)
        {
            Log.Message($"[Notification] On Cloud Message Received: {messageReceivedEventArgs.Message}");
        }

        private void OnFirebaseTokenReceived(object sender, TokenReceivedEventArgs tokenReceivedEventArgs)
        {
            Log.Message("[Notification] Firebase token received");
        }

        protected void OnDestroy()
        {
            // The dispatcher is unsubscribed only if Awake assigned it.
            if (_eventDispatcher != null)
            {
                _eventDispatcher.OnUserAction -= OnUserActionEvent;
            }

            FirebaseMessaging.TokenReceived -= OnFirebaseTokenReceived;
            FirebaseMessaging.MessageReceived -= OnCloudMessageReceived;
        }

        private void OnUserActionEvent(UserAction userAction)
        {
            MarkFeatureAsUsed(userAction);
        }

        private void MarkFeatureAsUsed(UserAction notificationType)
        {
            // Actions that have no tutorial entry are ignored.
            if (!_tutorialNoficationsDictionary.TryGetValue(notificationType, out var notification))
            {
                return;
            }

            // Entries already marked used, or whose premium feature is locked, are not saved. An
            // action done while the feature is locked is therefore not remembered, and its tip
            // becomes available once the feature unlocks.
            if (!IsTutorialNotificationAvailable(notification))
            {
                return;
            }

            UserSaveDataManager.Save(notification.PlayerPrefsKey, true);
        }

        private void OnApplicationPause(bool pause)
        {
            // Scheduling happens only when the app goes into pause, not when it resumes.
            if (pause)
            {
                SetupEngagementNotifications();
            }
        }

        private void OnApplicationQuit()
        {
            SetupEngagementNotifications();
        }

        private void SetupEngagementNotifications()
        {
            // Working copy of the available tutorial entries. Each pick removes its entry, so a
            // tutorial text appears at most once per scheduling pass.
            var tutorialNotificationsLocal =
                new List<TutorialNotificationData>(Array.FindAll(_tutorialNotifications,
                    IsTutorialNotificationAvailable));

            var engagementNotificationDelaysLength = _engagementNotificationDelays.Length;
            // The loop index is the id passed to SendNotification, so ids run from 0 to the number
            // of delays minus one.
            for (var notificationId = 0; notificationId < engagementNotificationDelaysLength; notificationId++)
            {
                string notificationText;

                if (tutorialNotificationsLocal.Count > 0)
                {
                    // Random.Range with int bounds excludes the upper bound, so the index stays
                    // inside the list.
                    var notificationDataIndex = UnityEngine.Random.Range(0, tutorialNotificationsLocal.Count);
                    notificationText = _localizationManager[tutorialNotificationsLocal[notificationDataIndex].NotificationText];
                    tutorialNotificationsLocal.RemoveAt(notificationDataIndex);
                }
                else
                {
                    // Regular texts can repeat across notifications, because each pick is
                    // independent.
                    var notificationTextIndex = UnityEngine.Random.Range(0, _regularNotificationTexts.Length);
                    notificationText = _localizationManager[_regularNotificationTexts[notificationTextIndex]];
                }

                // Each configured delay is moved into the delivery window before sending.
                var notificationDelay = GetNotifiactionDelay(_engagementNotificationDelays[notificationId]);

                NativeUtils.SendNotification(notificationId, notificationDelay, _localizationManager[_notificationTitle], notificationText, _notificationColor);
            }
        }

        /// <summary>
        /// Returns the time from now until now plus the delay, pushed into the daily window;
        /// minutes and seconds are kept. Example: window 32400 to 79200 (9 to 22), a delay of 3600
        /// at 21:30 gives 22:30; hour 22 is at least 22, so 24 - 22 + 9 = 11 hours are added,
        /// giving 9:30 the next day.
        /// </summary>
        private TimeSpan GetNotifiactionDelay(int delay)
        {
            var currentTime = DateTime.Now;
            var notificationDateTime = currentTime.AddSeconds(delay);
            
            // A time before the window's start hour moves to that hour on the same day; with a
            // 9:00 start, 6:40 becomes 9:40.
            if (notificationDateTime.Hour < _timeWindowFrom / 3600)
            {
                notificationDateTime = notificationDateTime.AddHours(_timeWindowFrom / 3600 - notificationDateTime.Hour);
            }
            else if (notificationDateTime.Hour >= _timeWindowTill / 3600)
            {
                notificationDateTime = notificationDateTime.AddHours(24 - notificationDateTime.Hour + _timeWindowFrom / 3600);
            }
            
            Log.Message($"[Notification] Settings notification for " +
                        $"{notificationDateTime.ToLongDateString()} {notificationDateTime.ToLongTimeString()}");
            
            return notificationDateTime - currentTime;
        }

        private bool IsTutorialNotificationAvailable(TutorialNotificationData notification)
        {
            // An entry counts as available when it is not yet marked used in saved data and its
            // premium feature is unlocked.
            return !UserSaveDataManager.ReadBool(notification.PlayerPrefsKey) &&
                   _premiumFeaturesManager.IsFeatureUnlocked(notification.PremiumFeatureType);
        }
    }
}
