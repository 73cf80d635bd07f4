/*
 * Runs the first-time tutorial as a fixed sequence of panels. Show activates the object and the
 * first panel; each panel's completion event either advances to the next one or, after the last,
 * finishes the flow, which stops camera animations, deactivates the object and increments the
 * saved completion counter. Terminate ends the flow early without touching the counter. Language
 * changes mark every panel for re-localization and refresh the visible one.
 */
using System;
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;


namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class FirstTimeFlowManager : MonoBehaviour, IService
    {
        public bool IsTutorialInProgress { get; private set; }


        [SerializeField]
        private FirstTimeFlowPanel[] _panels = default;


        /// <summary>
        /// Index into the panels array of the panel being shown; only meaningful while a tutorial
        /// is in progress.
        /// </summary>
        private int _currentPageIndex;


        private MindMapCameraAnimations _mindMapCameraAnimations;
        private LocalizationManager _localizationManager;


        protected void Awake()
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _localizationManager.OnLanguageChangedEvent += OnLanguageChanged;

            _mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();

            foreach (var panel in _panels)
            {
                panel.OnTutorialCompleted += OnPanelTutorialCompleted;
            }

            // When the object first becomes active through Show, Awake runs after the flag is
            // already set, so the hiding below is skipped.
            if (!IsTutorialInProgress)
            {
                gameObject.SetActive(false);

                foreach (var panel in _panels)
                {
                    panel.gameObject.SetActive(false);
                }
            }
        }

        private void OnLanguageChanged()
        {
            foreach (var panel in _panels)
            {
                // Hidden panels re-localize on their next Show.
                panel.ShouldUpdateLanguage = true;
            }

            if (IsTutorialInProgress)
            {
                var currentPanel = _panels[_currentPageIndex];
                currentPanel.UpdateLanguage();
            }
        }

        private void OnPanelTutorialCompleted()
        {
            // The last-panel check keeps ShowNextPanel from stepping past the end of the array.
            if (_currentPageIndex == _panels.Length - 1)
            {
                OnFinishTutorial();
            }
            else
            {
                ShowNextPanel();
            }
        }

        protected void OnDestroy()
        {
            foreach (var panel in _panels)
            {
                if (panel != null)
                {
                    panel.OnTutorialCompleted -= OnPanelTutorialCompleted;
                }
            }

            if (_localizationManager != null)
            {
                _localizationManager.OnLanguageChangedEvent -= OnLanguageChanged;
            }            
        }

        public void Show(bool showSkip)
        {
            IsTutorialInProgress = true;

            gameObject.SetActive(true);
            foreach (var panel in _panels)
            {
                panel.gameObject.SetActive(false);
            }

            // Assumes at least one panel is configured.
            _panels[0].Show();

            _currentPageIndex = 0;
        }

        public void Terminate()
        {
            if (IsTutorialInProgress)
            {
                _panels[_currentPageIndex].Hide();
            }

            IsTutorialInProgress = false ;

            _mindMapCameraAnimations.StopCameraAnimations();

            gameObject.SetActive(false);
        }

        private void OnFinishTutorial()
        {
            IsTutorialInProgress = false;

            _mindMapCameraAnimations.StopCameraAnimations();

            gameObject.SetActive(false);

            // Only a completed flow counts; FirstTimeFlowStarter compares this counter to decide
            // whether to offer the tutorial.
            UserSaveDataManager.FirstTimeFlowTimes++;
        }

        private void ShowNextPanel()
        {
            _panels[_currentPageIndex].Hide();

            _panels[++_currentPageIndex].Show();
        }

        public Type ServiceType => GetType();
    }
}
