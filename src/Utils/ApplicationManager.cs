/*
 * Sets up the app session at launch and shows the first menu. Awake fills in missing saved values:
 * a generated user id and a random rate-popup group from A to C. It also counts the session and
 * dispatches the id and group. Start then asks analytics to initialize and shows the mind map
 * list. TryRequestMobileData is a coroutine that pauses URL image loading behind a mobile data
 * popup until IsMobileDataRequested is set.
 */
using System;
using System.Collections;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using UnityEngine;

namespace Scripts.Utils
{
    public class ApplicationManager : MonoBehaviour
    {
        [SerializeField]
        private CalsaTo.Billing.Holder _keys;
        
        [SerializeField]
        private string _helpUrl;

        private EventDispatcher _eventDispatcher;

        private MenusManager _menusManager;

        public bool IsMobileDataRequested { get; set; }
        public string HelpUrl => _helpUrl;

        protected void Awake()
        {
            // When a mobile data request is still pending, mobile data is switched on for now.
            if (UserSaveDataManager.IsMobileDataRequestNeeded)
            {
                UserSaveDataManager.IsMobileDataAllowed = true;
            }
            
            _menusManager = ServiceLocator.Resolve<MenusManager>();

            Application.logMessageReceived += OnApplicationLogMessageReceived;

            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();

            var userId = UserSaveDataManager.UserId;
            if (string.IsNullOrEmpty(userId))
            {
                userId = Guid.NewGuid().ToString();
                UserSaveDataManager.UserId = userId;
            }

            if (string.IsNullOrEmpty(UserSaveDataManager.UserStoreRatingPopupGroup))
            {
                // Range with int bounds excludes the top value, so the index is 0, 1 or 2; for
                // example 1 gives 'B'.
                var indexPopupGroup = UnityEngine.Random.Range(0, 3);
                UserSaveDataManager.UserStoreRatingPopupGroup = ((char) ('A' + indexPopupGroup)).ToString();
            }

            // Counted on every launch; ErrorSessionsNumber below is compared against this count.
            UserSaveDataManager.SessionsNumber++;

            _eventDispatcher.DispatchUserId(userId);
            _eventDispatcher.DispatchUserStoreRatingPopupGroupUpdated(UserSaveDataManager.UserStoreRatingPopupGroup);
            NativeUtils.YouTubeApiKey = _keys.YoutubeApiKey;
        }

        /// <summary>
        /// Only exceptions count; the current session number is stored as the last session with an
        /// error.
        /// </summary>
        private void OnApplicationLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                Debug.Log("[App] Delaying rate popup due to " + type);
                UserSaveDataManager.ErrorSessionsNumber = UserSaveDataManager.SessionsNumber;
            }
        }

        protected void Start()
        {
            _eventDispatcher.DispatchInitializeAnalytics();

            var mindMapsListMenu = new MindMapsListMenu();
            _menusManager.RequestShowMenu(mindMapsListMenu);
        }

        /// <summary>
        /// Returns at once when on a local network, when no request is needed, when one was already
        /// made, or when no URL images are pending. Otherwise image loading stays paused, checked
        /// once per frame, until something sets IsMobileDataRequested. That flag stays set, so
        /// later calls return at once.
        /// </summary>
        public IEnumerator TryRequestMobileData()
        {
            var importImageManager = ServiceLocator.Resolve<ImportImageManager>();
            var popupsManager = ServiceLocator.Resolve<PopupsManager>();
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || !UserSaveDataManager.IsMobileDataRequestNeeded || IsMobileDataRequested || importImageManager.PendingForLoadingUrlImagesCount <= 0)
            {
                yield break;
            }

            importImageManager.IsPaused = true;

            var requestMobileDataPopup = new MobileDataPopup();
            popupsManager.RequestShowPopup(requestMobileDataPopup);
            while (!IsMobileDataRequested)
            {
                yield return new WaitForEndOfFrame();
            }

            importImageManager.IsPaused = false;
        }
    }
}
