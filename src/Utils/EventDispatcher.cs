/*
 * Central MonoBehaviour hub for app-wide notifications: components subscribe to its C# events and
 * call the matching Dispatch method to raise one. Each Dispatch method checks that its event has
 * subscribers before invoking it, so raising an event nobody listens to does nothing. Handlers run
 * synchronously inside the Dispatch call, in subscription order. An exception thrown by one
 * handler propagates to the caller and skips the remaining handlers. OnDestroy sets a number of
 * these events to null to drop their subscriber lists.
 */
using System;
using UnityEngine;

namespace Scripts.Utils
{
    public class EventDispatcher : MonoBehaviour
    {
        /// <summary>
        /// Raised by DispatchUserId with the id passed in, unchanged.
        /// </summary>
        public event Action<string> OnUserIdUpdated;

        public event Action<string> OnMenuOpenned;
        public event Action<string> OnPopupOpenned;
        
        public event Action OnMindMapCreated;
        public event Action OnMindMapDeleted;
        public event Action<string> OnMindMapShared;
        public event Action<string> OnMindMapImported;
        /// <summary>
        /// Carries a node count as a long and is raised by DispatchMindMapNodesNumber.
        /// </summary>
        public event Action<long> OnMindMapNodesNumber;

        public event Action<string> OnError;

        /// <summary>
        /// This pair is raised by DispatchBeforeCameraUsed and DispatchAfterCameraUsed; the
        /// dispatcher itself does not check that the two alternate.
        /// </summary>
        public event Action OnBeforeDeviceCameraUsed;
        public event Action OnAfterDeviceCameraUsed;

        public event Action<string> OnUserStoreRatingPopupGroupUpdated;
        
        public event Action OnInitializeAnalytics;
        public event Action OnUserClickedLike;
        public event Action OnUserClickedDislike;
        public event Action OnUserClickedSendFeedback;
        public event Action OnUserClickedRateApp;
        public event Action OnUserClickedRateAppLater;
        public event Action<string> OnUserClosedPopup;
        public event Action OnUserEngagedToRateApp;
        public event Action OnUserClosingApp;

        /// <summary>
        /// Carries a UserAction value, which is passed through without inspection.
        /// </summary>
        public event Action<UserAction> OnUserAction;
        
        /// <summary>
        /// Nulling these events releases the references to subscribed handlers, so listeners are
        /// not kept reachable through a destroyed dispatcher.
        /// </summary>
        protected void OnDestroy()
        {
            OnUserIdUpdated = null;
            
            OnMenuOpenned = null;
            OnMindMapCreated = null;
            OnMindMapDeleted = null;
            OnMindMapShared = null;
            OnMindMapImported = null;
            OnMindMapNodesNumber = null;

            OnError = null;

            OnBeforeDeviceCameraUsed = null;
            OnAfterDeviceCameraUsed = null;
            
            OnUserStoreRatingPopupGroupUpdated = null;
        }
        
        public void DispatchUserId(string userId)
        {
            // The null check avoids a NullReferenceException when nothing is subscribed; every
            // Dispatch method below repeats this pattern.
            if (OnUserIdUpdated != null)
            {
                OnUserIdUpdated.Invoke(userId);
            }
        }
        
        public void DispatchMenuOpenned(string menuName)
        {
            if (OnMenuOpenned != null)
            {
                OnMenuOpenned.Invoke(menuName);
            }
        }
        
        /// <summary>
        /// Raises OnPopupOpenned, declared next to OnMenuOpenned, with the popup name.
        /// </summary>
        public void DispatchPopupOpened(string popupName)
        {
            if (OnPopupOpenned != null)
            {
                OnPopupOpenned.Invoke(popupName);
            }
        }
        
        public void DispatchMindMapCreated()
        {
            if (OnMindMapCreated != null)
            {
                OnMindMapCreated.Invoke();
            }
        }
        
        public void DispatchMindMapDeleted()
        {
            if (OnMindMapDeleted != null)
            {
                OnMindMapDeleted.Invoke();
            }
        }
        
        /// <summary>
        /// The fileFormat string passed here and to DispatchMindMapImported goes to subscribers as
        /// given; nothing validates it.
        /// </summary>
        public void DispatchMindMapShared(string fileFormat)
        {
            if (OnMindMapShared != null)
            {
                OnMindMapShared.Invoke(fileFormat);
            }
        }
        
        public void DispatchMindMapImported(string fileFormat)
        {
            if (OnMindMapImported != null)
            {
                OnMindMapImported.Invoke(fileFormat);
            }
        }
        
        public void DispatchMindMapNodesNumber(long nodesNumber)
        {
            if (OnMindMapNodesNumber != null)
            {
                OnMindMapNodesNumber.Invoke(nodesNumber);
            }
        }
        
        /// <summary>
        /// Errors are only forwarded as strings and nothing is logged here, so an error raised with
        /// no OnError subscriber is silently dropped.
        /// </summary>
        public void DispatchError(string error)
        {
            if (OnError != null)
            {
                OnError.Invoke(error);
            }
        }
        
        public void DispatchBeforeCameraUsed()
        {
            if (OnBeforeDeviceCameraUsed != null)
            {
                OnBeforeDeviceCameraUsed.Invoke();
            }
        }
        
        public void DispatchAfterCameraUsed()
        {
            if (OnAfterDeviceCameraUsed != null)
            {
                OnAfterDeviceCameraUsed.Invoke();
            }
        }
        
        /// <summary>
        /// Passes the group string unchanged to subscribers of OnUserStoreRatingPopupGroupUpdated.
        /// </summary>
        public void DispatchUserStoreRatingPopupGroupUpdated(string group)
        {
            if (OnUserStoreRatingPopupGroupUpdated != null)
            {
                OnUserStoreRatingPopupGroupUpdated.Invoke(group);
            }
        }
        
        /// <summary>
        /// Events are not queued: a Dispatch call made before a handler subscribes is never
        /// replayed to that handler later.
        /// </summary>
        public void DispatchInitializeAnalytics()
        {
            if (OnInitializeAnalytics != null)
            {
                OnInitializeAnalytics.Invoke();
            }
        }
        
        public void DispatchUserClickedLike()
        {
            if (OnUserClickedLike != null)
            {
                OnUserClickedLike.Invoke();
            }
        }
        
        public void DispatchUserClickedDislike()
        {
            if (OnUserClickedDislike != null)
            {
                OnUserClickedDislike.Invoke();
            }
        }
        
        public void DispatchUserClickedSendFeedback()
        {
            if (OnUserClickedSendFeedback != null)
            {
                OnUserClickedSendFeedback.Invoke();
            }
        }
        
        public void DispatchUserClickedRateApp()
        {
            if (OnUserClickedRateApp != null)
            {
                OnUserClickedRateApp.Invoke();
            }
        }
        
        /// <summary>
        /// Carries the name of the closed popup as a string, matching the argument of
        /// DispatchPopupOpened.
        /// </summary>
        public void DispatchUserClosedPopup(string popupName)
        {
            if (OnUserClosedPopup != null)
            {
                OnUserClosedPopup.Invoke(popupName);
            }
        }
        
        public void DispatchUserClickedRateAppLater()
        {
            if (OnUserClickedRateAppLater != null)
            {
                OnUserClickedRateAppLater.Invoke();
            }
        }
        
        public void DispatchUserEngagedToRateApp()
        {
            if (OnUserEngagedToRateApp != null)
            {
                OnUserEngagedToRateApp.Invoke();
            }
        }
        
        /// <summary>
        /// Raised synchronously, so every handler has finished before this method returns.
        /// </summary>
        public void DispatchOnUserClosingApp()
        {
            if (OnUserClosingApp != null)
            {
                OnUserClosingApp.Invoke();
            }
        }
        
        public void DispatchOnUserAction(UserAction action)
        {
            if (OnUserAction != null)
            {
                OnUserAction.Invoke(action);
            }
        }
    }
}
