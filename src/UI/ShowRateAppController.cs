/*
 * Decides when to prompt the user to rate the app and shows that prompt. Awake works out from
 * saved user data whether this session qualifies and disables the component if not. Once enabled,
 * it subscribes to mind-map command events and runs a coroutine that waits for a quiet window with
 * no edits and no open popup. EngageUser then records the engagement, shuts the component down and
 * shows a feedback or rate popup chosen by the user's saved group. Disabling unsubscribes and
 * stops the coroutine, so the prompt appears at most once per enabled period.
 */
using Scripts.MindMap.Commands;
using Scripts.UI.Popups;
using Scripts.Utils;
using System;
using System.Collections;
using UnityEngine;

namespace Scripts.UI
{
    public class ShowRateAppController : MonoBehaviour
    {
        
        /// <summary>
        /// Real seconds before the first quiet-window check.
        /// </summary>
        [SerializeField]
        private float _delayBeforeShouldShowRateAppCheck = default;

        /// <summary>
        /// Length of each quiet window in unscaled seconds; any command inside a window means
        /// waiting another full window.
        /// </summary>
        [SerializeField]
        private float _delayAfterUserActions = default;

        /// <summary>
        /// Session count from which the first prompt may appear.
        /// </summary>
        [SerializeField]
        private int _showRateAppSessionIndex = default;

        /// <summary>
        /// Days to wait after each earlier engagement. Entry i applies after i+1 engagements, and
        /// the last entry repeats for any further ones.
        /// </summary>
        [Tooltip("days")]
        [SerializeField]
        private int[] _repeatRateAppPopupDelays = default;

        private PopupsManager _popupsManager;
        private EventDispatcher _eventDispatcher;
        private MindMapCommander _mindMapCommander;

        private bool _isMindMapAltered;

        protected void Awake()
        {
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _mindMapCommander = ServiceLocator.Resolve<MindMapCommander>();

            bool shouldShowRateAppPopup;
            // The first prompt depends on the session count; later prompts depend on the days
            // since the last engagement.
            if (UserSaveDataManager.UserRateAppEngagementTimes == 0)
            {
                shouldShowRateAppPopup = UserSaveDataManager.SessionsNumber >= _showRateAppSessionIndex;
            }
            else
            {
                // Example: with delays {3, 7, 30} and 5 past engagements, index = Clamp(4, 0, 2) =
                // 2, so 30 days must pass.
                int index = Mathf.Clamp(UserSaveDataManager.UserRateAppEngagementTimes - 1, 0, _repeatRateAppPopupDelays.Length - 1);
                int daysDelay = _repeatRateAppPopupDelays[index];
                double daysPassed = (DateTime.UtcNow - UserSaveDataManager.LastRateAppEngagementDateTime).TotalDays;

                shouldShowRateAppPopup = daysPassed >= daysDelay;
            }

            // The component stays enabled only if the app is not rated, the timing check passed,
            // and SessionsNumber - 1 differs from ErrorSessionsNumber.
            enabled = !UserSaveDataManager.IsAppRated && shouldShowRateAppPopup && UserSaveDataManager.SessionsNumber - 1 != UserSaveDataManager.ErrorSessionsNumber;
        }

        /// <summary>
        /// Also runs right after Awake when Awake leaves the component enabled, so the
        /// subscriptions and the coroutine start at once.
        /// </summary>
        protected void OnEnable()
        {
            if (!UserSaveDataManager.IsAppRated)
            {
                // Reset so that edits made in an earlier enabled period do not hold back the first
                // check.
                _isMindMapAltered = false;
                _mindMapCommander.OnCommandExecutedAction += OnMindMapAltered;
                _mindMapCommander.OnCommandRedoAction += OnMindMapAltered;
                _mindMapCommander.OnCommandUndoAction += OnMindMapAltered;

                StartCoroutine(CheckIfUserShouldBeEngaged());
            }
        }

        protected void OnDisable()
        {
            _mindMapCommander.OnCommandExecutedAction -= OnMindMapAltered;
            _mindMapCommander.OnCommandRedoAction -= OnMindMapAltered;
            _mindMapCommander.OnCommandUndoAction -= OnMindMapAltered;

            StopAllCoroutines();
        }

        private void OnMindMapAltered(MindMapCommand mindMapCommand)
        {
            _isMindMapAltered = true;
        }

        /// <summary>
        /// After the initial delay, each window either sees an execute, undo or redo, which clears
        /// the flag and waits again, or an open popup, which also waits, or neither, which engages
        /// the user. Example: with a 10 s window and an edit inside the first window, the prompt
        /// comes at the end of the second window, 20 s after the loop began, if that window stays
        /// quiet.
        /// </summary>
        private IEnumerator CheckIfUserShouldBeEngaged()
        {
            yield return new WaitForSecondsRealtime(_delayBeforeShouldShowRateAppCheck);

            while (true)
            {
                yield return new WaitForSecondsRealtime(_delayAfterUserActions);

                if (_isMindMapAltered)
                {
                    _isMindMapAltered = false;
                    continue;
                }

                if (_popupsManager.OpennedPopup != null)
                {
                    continue;
                }

                EngageUser();
            }
        }

        private void EngageUser()
        {
            // StopAllCoroutines ends the loop that called this, and setting enabled = false
            // triggers OnDisable, which unsubscribes.
            StopAllCoroutines();
            enabled = false;

            // Saved before the popup shows, so the next session's Awake uses the new count and
            // date.
            ++UserSaveDataManager.UserRateAppEngagementTimes;
            UserSaveDataManager.LastRateAppEngagementDateTime = DateTime.UtcNow;
            _eventDispatcher.DispatchUserEngagedToRateApp();

            IPopupController popup = null;

            // The saved group string selects the popup variant.
            switch (UserSaveDataManager.UserStoreRatingPopupGroup)
            {
                case "A":
                    popup = FeedbackPopup.NewA();
                    break;
                case "B":
                    popup = FeedbackPopup.NewB();
                    break;
                case "C":
                    popup = RateAppPopup.NewC();
                    break;
                case "D":
                    popup = RateAppPopup.NewD();
                    break;
            }

            _popupsManager.RequestShowPopup(popup);
        }
    }
}
