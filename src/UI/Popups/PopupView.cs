/*
 * Base for popup screens. It holds the controller it shows, the lifecycle steps Open, Hide, Close
 * and Terminate, and the localized static texts. Open activates and initializes the popup and
 * refreshes text only while ShouldUpdateLanguage is set, then clears the flag. Close is the only
 * path that raises OnPopupClosed; Hide and Terminate deactivate the view and drop the controller
 * without notifying anyone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.UI.Components;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public abstract class PopupView : CachedBehaviour
    {
        public virtual IPopupController Controller { get; set; }

        public virtual bool IsClosing { get; protected set; }

        public event Action<IPopupController> OnPopupClosed;

        public abstract Popups PopupType { get; }

        [SerializeField]
        public List<TextItem> StaticTextItems;
        
        /// <summary>
        /// Starts true, so the first Open localizes the texts. Later opens skip localizing until
        /// someone sets the flag again.
        /// </summary>
        [HideInInspector]
        public bool ShouldUpdateLanguage = true;

        public virtual void Hide()
        {
            Clear();
            gameObject.SetActive(false);
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
            Initialize();

            if (ShouldUpdateLanguage)
            {
                UpdateLanguage();
                ShouldUpdateLanguage = false;
            }

            // Reset after Initialize, so a view that is reopened is no longer treated as closing.
            IsClosing = false;
        }

        public virtual void Close()
        {
            // Set before anything else, so a manager that checks IsClosing during the close event
            // does not push this popup back onto its stack.
            IsClosing = true;
            gameObject.SetActive(false);

            // Captured before Clear sets Controller to null, so listeners still receive the
            // controller that is closing.
            var controller = Controller;

            Clear();

            if (OnPopupClosed != null)
            {
                OnPopupClosed(controller);
            }
        }

        public virtual void Terminate()
        {
            gameObject.SetActive(false);
            Clear();
        }

        public virtual void Clear()
        {
            Controller = null;
        }

        public abstract void Initialize();

        public virtual void UpdateLanguage()
        {
            // The localization manager is resolved on each call instead of being cached.
            var localizationManager = ServiceLocator.Resolve<Scripts.Localization.LocalizationManager>();
            foreach (var staticTextItem in StaticTextItems)
            {
                staticTextItem.UpdateText(localizationManager);
            }
        }
        
        public virtual void OnResolutionChanged(Vector2 newResolution)
        {

        }

        public virtual void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
        {

        }
    }
}
