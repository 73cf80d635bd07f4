/*
 * Base for one tutorial step: shows and hides its object, re-localizes on Show when flagged, and
 * lets subclasses signal completion through an event the manager listens to.
 */
using System;
using Scripts.Localization;
using Scripts.Utils;
using UnityEngine;


namespace Scripts.UI.FirstTimeFlowTutorial
{
    public abstract class FirstTimeFlowPanel : MonoBehaviour
    {
        public event Action OnTutorialCompleted;


        [HideInInspector]
        public bool ShouldUpdateLanguage = true;


        protected LocalizationManager LocalizationManager;


        public virtual void UpdateLanguage()
        {
            // The manager is resolved here, so overrides call the base first before reading it.
            LocalizationManager = ServiceLocator.Resolve<LocalizationManager>();
        }

        public virtual void Show()
        {
            if (ShouldUpdateLanguage)
            {
                UpdateLanguage();
            }

            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        protected void CompleteTutorial()
        {
            OnTutorialCompleted?.Invoke();
        }
    }
}
