/*
 * Forwards app events and log output to Firebase Analytics and Crashlytics. Awake keeps the object
 * alive across scenes, subscribes to the dispatcher's mind map, menu, popup and rate-app events
 * and to the Log and Unity log hooks, and then pushes the user id and rate-popup group at once.
 * Start checks the Firebase dependencies asynchronously, and only a successful check sets
 * _firebaseApp. That flag gates just the Unity log hook; the other handlers call Firebase
 * directly. OnDestroy removes each subscription made in Awake.
 */
using System;
using Firebase;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Scripts.MindMap.Data;
using UnityEngine;

namespace Scripts.Utils.Analytics
{
    public class FirebaseAnalyticsManager : MonoBehaviour
    {
        private const string EventMindMapCreated = "mind_map_created";

        private const string EventMindMapDeleted = "mind_map_deleted";
        private const string ParameterFileFormat = "file_format";

        private const string EventMindMapShared = "mind_map_shared";

        private const string EventMindMapImported = "mind_map_imported";

        private const string ParameterNodesCount = "nodes_count";
        private const string EventMindMapSize = "mind_map_size";

        private const string EventHandledError = "handled_error";
        private const string ParameterErrorMessage = "error_message";

        private const string UserPropertyRateAppPopupGroup = "rate_app_popup_group";

        private const string EventPopupClosed = "popup_closed";
        private const string EventUserClickedSendFeedback = "user_clicked_send_feedback";
        private const string EventUserClickedRateAppLater = "user_clicked_rate_app_later";
        private const string EventUserClickedRateApp = "user_clicked_rate_app";
        private const string EventUserClickedDislikeApp = "user_clicked_dislike_app";
        private const string EventUserClickedLikeApp = "user_clicked_like_app";
        private const string EventUserEngagedToRateApp = "user_engaged_to_rate_app";

        private EventDispatcher _eventDispatcher;

        private FirebaseApp _firebaseApp;

        /// <summary>
        /// True only after the dependency check in Start has reported Available.
        /// </summary>
        private bool IsInitialized => _firebaseApp != null;

        protected void Awake()
        {
            DontDestroyOnLoad(gameObject);

            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _eventDispatcher.OnUserIdUpdated += OnUserIdUpdated;
            _eventDispatcher.OnPopupOpenned += OnPopupOpened;
            _eventDispatcher.OnMenuOpenned += OnMenuOpened;
            _eventDispatcher.OnMindMapCreated += OnMindMapCreated;
            _eventDispatcher.OnMindMapDeleted += OnMindMapDeleted;
            _eventDispatcher.OnMindMapShared += OnMindMapShared;
            _eventDispatcher.OnMindMapImported += OnMindMapImported;
            _eventDispatcher.OnMindMapNodesNumber += OnMindMapNodesNumber;
            _eventDispatcher.OnUserStoreRatingPopupGroupUpdated += OnUserStoreRatingPopupGroupUpdated;
            _eventDispatcher.OnInitializeAnalytics += OnInitializeAnalytics;
            _eventDispatcher.OnUserClickedLike += OnUserClickedLike;
            _eventDispatcher.OnUserClickedDislike += OnUserClickedDislike;
            _eventDispatcher.OnUserClickedRateApp += OnUserClickedRateApp;
            _eventDispatcher.OnUserClickedRateAppLater += OnUserClickedRateAppLater;
            _eventDispatcher.OnUserClickedSendFeedback += OnUserClickedSendFeedback;
            _eventDispatcher.OnUserClosedPopup += OnUserClosedPopup;
            _eventDispatcher.OnUserEngagedToRateApp += OnUserEngagedToRateApp;

            // Handled errors and exceptions arrive through these Log events; the Unity log hook
            // below covers the remaining messages.
            Log.OnErrorLogged += OnErrorLogged;
            Log.OnExceptionLogged += OnExceptionLogged;

            Application.logMessageReceived += OnLogMessage;

            // Called here and again when the dispatcher raises OnInitializeAnalytics, so the user
            // id and group are reapplied each time.
            OnInitializeAnalytics();
        }

        protected void OnDestroy()
        {
            if (_eventDispatcher != null)
            {
                _eventDispatcher.OnUserIdUpdated -= OnUserIdUpdated;
                _eventDispatcher.OnPopupOpenned -= OnPopupOpened;
                _eventDispatcher.OnMenuOpenned -= OnMenuOpened;

                _eventDispatcher.OnMindMapCreated -= OnMindMapCreated;
                _eventDispatcher.OnMindMapDeleted -= OnMindMapDeleted;
                _eventDispatcher.OnMindMapShared -= OnMindMapShared;
                _eventDispatcher.OnMindMapImported -= OnMindMapImported;
                _eventDispatcher.OnMindMapNodesNumber -= OnMindMapNodesNumber;

                _eventDispatcher.OnUserStoreRatingPopupGroupUpdated -= OnUserStoreRatingPopupGroupUpdated;
                _eventDispatcher.OnInitializeAnalytics -= OnInitializeAnalytics;

                _eventDispatcher.OnUserClickedLike -= OnUserClickedLike;
                _eventDispatcher.OnUserClickedDislike -= OnUserClickedDislike;
                _eventDispatcher.OnUserClickedRateApp -= OnUserClickedRateApp;
                _eventDispatcher.OnUserClickedRateAppLater -= OnUserClickedRateAppLater;
                _eventDispatcher.OnUserClickedSendFeedback -= OnUserClickedSendFeedback;
                _eventDispatcher.OnUserClosedPopup -= OnUserClosedPopup;
                _eventDispatcher.OnUserEngagedToRateApp -= OnUserEngagedToRateApp;
            }

            Log.OnErrorLogged -= OnErrorLogged;
            Log.OnExceptionLogged -= OnExceptionLogged;

            Application.logMessageReceived -= OnLogMessage;
        }

        private void OnLogMessage(string condition, string stacktrace, LogType type)
        {
            if (!IsInitialized)
            {
                return;
            }

            // Errors and exceptions are skipped here and left to the Log handlers; every other
            // message becomes a Crashlytics breadcrumb.
            if (type != LogType.Exception && type != LogType.Error)
            {
                OnMessageLogged(condition);
            }
        }

        private void Start()
        {
            // The user id, group and analytics collection are already sent in Awake, before this
            // check finishes.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                var dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    _firebaseApp = FirebaseApp.DefaultInstance;
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }

        private void OnInitializeAnalytics()
        {
            // Reads the saved values directly, so this works even if the dispatcher's update
            // events were raised before this object subscribed.
            OnUserIdUpdated(UserSaveDataManager.UserId);
            OnUserStoreRatingPopupGroupUpdated(UserSaveDataManager.UserStoreRatingPopupGroup);
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        }

        private void OnUserEngagedToRateApp()
        {
            FirebaseAnalytics.LogEvent(EventUserEngagedToRateApp);
        }

        /// <summary>
        /// The same id goes to Analytics and Crashlytics so that events and crash reports can be
        /// matched; an empty id only logs a warning.
        /// </summary>
        private void OnUserIdUpdated(string userId)
        {
            if (!string.IsNullOrEmpty(userId))
            {
                Log.Message("[Firebase] Set user id: " + userId);
                FirebaseAnalytics.SetUserId(userId);
                Crashlytics.SetUserId(userId);
            }
            else
            {
                Log.Warning("Failed to setup userId for Google Analytics, because it's null or empty.");
            }
        }

        /// <summary>
        /// Stored under the rate_app_popup_group user property so analytics can be split by
        /// rate-popup group; an empty group only logs a warning.
        /// </summary>
        private void OnUserStoreRatingPopupGroupUpdated(string storeRatingPopupGroup)
        {
            if (!string.IsNullOrEmpty(storeRatingPopupGroup))
            {
                Log.Message("[Firebase] Set user property: rate_app_popup_group to: " + storeRatingPopupGroup);
                FirebaseAnalytics.SetUserProperty(UserPropertyRateAppPopupGroup, storeRatingPopupGroup);
            }
            else
            {
                Log.Warning("[Firebase] Failed to setup user property: rate_app_popup_group");
            }
        }

        /// <summary>
        /// Menus and popups are both reported as screens, told apart by the screen class "menu" or
        /// "popup"; empty names are ignored.
        /// </summary>
        private void OnMenuOpened(string menuName)
        {
            if (!string.IsNullOrEmpty(menuName))
            {
                FirebaseAnalytics.SetCurrentScreen(menuName, "menu");
            }
        }

        private void OnPopupOpened(string popupName)
        {
            if (!string.IsNullOrEmpty(popupName))
            {
                FirebaseAnalytics.SetCurrentScreen(popupName, "popup");
            }
        }

        public void OnMindMapCreated()
        {
            FirebaseAnalytics.LogEvent(EventMindMapCreated);
        }

        public void OnMindMapDeleted()
        {
            FirebaseAnalytics.LogEvent(EventMindMapDeleted);
        }

        public void OnMindMapShared(string fileFormat)
        {
            FirebaseAnalytics.LogEvent(EventMindMapShared, ParameterFileFormat, fileFormat);
        }

        public void OnMindMapImported(string fileFormat)
        {
            FirebaseAnalytics.LogEvent(EventMindMapImported, ParameterFileFormat, fileFormat);
        }

        /// <summary>
        /// Sends the node count as a long parameter of the mind_map_size event.
        /// </summary>
        public void OnMindMapNodesNumber(long nodesNumber)
        {
            FirebaseAnalytics.LogEvent(EventMindMapSize, ParameterNodesCount, nodesNumber);
        }

        /// <summary>
        /// A handled error is sent both as an analytics event carrying the message and as a
        /// Crashlytics breadcrumb.
        /// </summary>
        private void OnErrorLogged(string error)
        {
            FirebaseAnalytics.LogEvent(EventHandledError, ParameterErrorMessage, error);
            Crashlytics.Log(error);
        }

        private void OnMessageLogged(string message)
        {
            Crashlytics.Log(message);
        }

        /// <summary>
        /// Reports the exception to Crashlytics as a non-fatal issue.
        /// </summary>
        private void OnExceptionLogged(Exception obj)
        {
            Crashlytics.LogException(obj);
        }

        private void OnUserClosedPopup(string popupName)
        {
            // The popup name becomes part of the event name: spaces turn into underscores and
            // letters go lower case, so "Rate App" gives popup_closed_rate_app.
            FirebaseAnalytics.LogEvent("popup_closed_" + popupName.Replace(' ', '_').ToLower());
        }

        private void OnUserClickedSendFeedback()
        {
            FirebaseAnalytics.LogEvent(EventUserClickedSendFeedback);
        }

        private void OnUserClickedRateAppLater()
        {
            FirebaseAnalytics.LogEvent(EventUserClickedRateAppLater);
        }

        private void OnUserClickedRateApp()
        {
            FirebaseAnalytics.LogEvent(EventUserClickedRateApp);
        }

        private void OnUserClickedDislike()
        {
            FirebaseAnalytics.LogEvent(EventUserClickedDislikeApp);
        }

        private void OnUserClickedLike()
        {
            FirebaseAnalytics.LogEvent(EventUserClickedLikeApp);
        }
    }
}
