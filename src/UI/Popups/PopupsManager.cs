/*
 * Shows one popup at a time and keeps a stack of popups it has covered. Opening a popup hides the
 * visible one, detaches its view and pushes its controller. Closing the visible popup pops the
 * most recent controller and shows it again. Views are pooled one per popup type from the
 * inspector array, so a controller holds a view only while it is visible. The manager also passes
 * back-button presses and resolution, orientation and language changes to the visible popup. Awake
 * has to run before any request, because it resolves services and fills the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Scripts.Input;
using Scripts.Localization;
using Scripts.Utils;
using Scripts.UI.Components;

namespace Scripts.UI.Popups
{
    public class PopupsManager : MonoBehaviour, IBackButtonInputHandler
    {
        /// <summary>
        /// Each view needs a distinct PopupType, because Dictionary.Add in Awake throws on a
        /// duplicate key.
        /// </summary>
        [SerializeField] private PopupView[] _views;

        private InputManager _inputManager;
        private EventDispatcher _eventDispatcher;
        private ScreenManager _screenManager;
        private LocalizationManager _localizationManager;

        private readonly Dictionary<Popups, PopupView> _popupsPool = new Dictionary<Popups, PopupView>();
        /// <summary>
        /// Covered popups, with the most recent one last. Their View is null while they sit here.
        /// </summary>
        private readonly List<IPopupController> _openedPopups = new List<IPopupController>();

        public IPopupController OpennedPopup { get; private set; }

        protected void Awake()
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _screenManager = ServiceLocator.Resolve<ScreenManager>();
            _screenManager.OnOrientationChange += OnDeviceOrientationChanged;
            _screenManager.OnResolutionChange += OnScreenResolutionChanged;
            _inputManager = ServiceLocator.Resolve<InputManager>();
            _inputManager.SubscribeToBackButton(this);
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            
            foreach (var view in _views)
            {
                _popupsPool.Add(view.PopupType, view);
                view.gameObject.SetActive(false);
                // Every pooled view reports its close here, so closing through the view or through
                // RequestClose ends in OnPopupClosed.
                view.OnPopupClosed += OnPopupClosed;
            }
            
            _localizationManager.OnLanguageChangedEvent += OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            // Every pooled view is flagged, so hidden ones localize again on their next Open. The
            // visible one is reinitialized and localized right away.
            foreach (var popup in _popupsPool.Values)
            {
                popup.ShouldUpdateLanguage = true;
            }

            if (OpennedPopup != null && OpennedPopup.View != null)
            {
                OpennedPopup.View.Initialize();
                OpennedPopup.View.UpdateLanguage();
            }
        }

        protected void OnDestroy()
        {
            foreach (var view in _popupsPool.Values)
            {
                if (view == null)
                {
                    continue;
                }

                view.OnPopupClosed -= OnPopupClosed;
            }

            if (_inputManager != null)
            {
                _inputManager.UnsubscribeFromBackButton(this);
            }

            if (_screenManager != null)
            {
                _screenManager.OnResolutionChange -= OnScreenResolutionChanged;
                _screenManager.OnOrientationChange -= OnDeviceOrientationChanged;
            }

            if (_localizationManager != null)
            {
                _localizationManager.OnLanguageChangedEvent -= OnLanguageChanged;
            }
        }

        public void RequestShowPopup(IPopupController controller)
        {
            ShowPopup(controller);
            // Relies on ShowPopup having just made this controller OpennedPopup.
            _eventDispatcher.DispatchPopupOpened(OpennedPopup.PopupName);
        }

        public void RequestClose(IPopupController controller)
        {
            if (controller.View != null)
            {
                controller.View.Close();
            }
            else
            {
                OnPopupClosed(controller);
            }
        }

        /// <summary>
        /// Example: stack [A1, B] with A2 visible, all of type A. A2 and A1 are terminated, then B
        /// is popped and shown.
        /// </summary>
        public void TerminateAllPopups(Popups popupType)
        {
            bool visibleTerminated = false;
            if (OpennedPopup != null && OpennedPopup.PopupType == popupType)
            {
                TerminatePopup(OpennedPopup);
                OpennedPopup = null;
                visibleTerminated = true;
            }
            // Iterates backwards so that RemoveAt does not skip the next element.
            for (int i = _openedPopups.Count - 1; i >= 0; i--)
            {
                var popup = _openedPopups[i];
                if (popup.PopupType == popupType)
                {
                    TerminatePopup(popup);
                    _openedPopups.RemoveAt(i);
                }
            }
            // The most recent remaining covered popup is shown again when the visible one was terminated.
            if (visibleTerminated && _openedPopups.Count > 0)
            {
                var reactivatedPopup = _openedPopups[_openedPopups.Count - 1];
                _openedPopups.RemoveAt(_openedPopups.Count - 1);
                ShowPopup(reactivatedPopup);
            }
        }

        public void TerminateAllPopups()
        {
            if (OpennedPopup != null)
            {
                TerminatePopup(OpennedPopup);
            }

            // Stacked controllers have no view, so only the controller's own Terminate runs for
            // them.
            foreach (var controller in _openedPopups)
            {
                controller.Terminate();
            }

            OpennedPopup = null;
            _openedPopups.Clear();
        }
        
        private void TerminatePopup(IPopupController popupController)
        {
            // A plain reference check, not Unity's overloaded equality, so only an unassigned View
            // is skipped.
            if (!ReferenceEquals(popupController.View, null))
            {
                popupController.View.Terminate();
            }
            popupController.Terminate();
        }

        private PopupView GetView(IPopupController controller)
        {
            PopupView view;
            // Returns null when no pooled view has the controller's type.
            _popupsPool.TryGetValue(controller.PopupType, out view);
            return view;
        }

        private void ShowPopup(IPopupController controller)
        {
            // A popup that is already closing is not pushed, so it does not come back later. A
            // pushed popup gives up its view so the pooled view can be reused.
            if (OpennedPopup != null && !OpennedPopup.View.IsClosing)
            {
                var popup = OpennedPopup;
                popup.View.Hide();
                popup.View = null;
                _openedPopups.Add(popup);
            }
            var view = GetView(controller);
            view.Controller = controller;
            controller.View = view;
            OpennedPopup = controller;
            // Moves the view to the end of its siblings so it draws above them.
            view.transform.SetAsLastSibling();
            view.Open();
        }

        private void OnPopupClosed(IPopupController controller)
        {
            if (controller != null)
            {
                controller.View = null;
                _openedPopups.Remove(controller);
            }
            
            // Only closing the visible popup brings back the previous one. A null controller also
            // matches when nothing is visible, and then it pops the stack too.
            if (OpennedPopup == controller)
            {
                OpennedPopup = null;
                if (_openedPopups.Count > 0)
                {
                    var reactivatedPopup = _openedPopups[_openedPopups.Count - 1];
                    _openedPopups.RemoveAt(_openedPopups.Count - 1);
                    ShowPopup(reactivatedPopup);
                }
            }
        }

        /// <summary>
        /// These forward only to the visible popup; covered popups get no notice.
        /// </summary>
        private void OnScreenResolutionChanged(Vector2 newResolution)
        {
            if (OpennedPopup != null)
            {
                OpennedPopup.View.OnResolutionChanged(newResolution);
            }
        }

        private void OnDeviceOrientationChanged(DeviceOrientation deviceOrientation)
        {
            if (OpennedPopup != null)
            {
                OpennedPopup.View.OnDeviceOrientationChanged(deviceOrientation);
            }
        }

        #region IBackButtonInputHandler implementation

        public int BackButtonHandlingPriority
        {
            get { return 1; }
        }

        /// <summary>
        /// Consumes the press whenever a popup is visible, even one already closing, so it does not
        /// reach other handlers. A close starts only once.
        /// </summary>
        public bool HandleBackButtonClicked()
        {
            if (OpennedPopup == null)
            {
                return false;
            }
            if (!OpennedPopup.View.IsClosing)
                OpennedPopup.View.Close();
            return true;
        }
        #endregion
    }
}
