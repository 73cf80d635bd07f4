using System;
using System.Collections;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
    /// <summary>
    /// Imports a document into the app by requesting a file import on some services.
    /// Decides which file format the file has , that are about to be imported creates the reader ans register this
    /// reader in MindMapFileManager.
    /// Covers the situation when a file is imported while the app is running.
    /// </summary>
    public class ImportManager : MonoBehaviour, IService
    {
        private const string ImportingMindMapStageDescription = "loading_mind_map_menu_progress_bar_importing_mind_map";
        private const string DefaultImportedFileName = "Imported";

        public Type ServiceType => GetType();

        private MindMapManager _mindMapManager;
        private EventDispatcher _eventDispatcher;
        /// <summary>
        /// Non-null while an import runs; this blocks a second import passed from outside from
        /// starting.
        /// </summary>
        private Coroutine _openningContentCoroutine;
        private MenusManager _menusManager;
        private PopupsManager _popupsManager;
        private LocalizationManager _localizationManager;
        private MindMapFileManager _mindMapFileManager;

        /// <summary>
        /// If the user goes to the share menu and choose a document to import it is stored in the cache folder
        /// in a temp file.
        /// </summary>
        private delegate string CachedFilePathProvider();

        protected void Awake()
        {
            _mindMapFileManager = ServiceLocator.Resolve<MindMapFileManager>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _mindMapManager = ServiceLocator.Resolve<MindMapManager>();
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _menusManager = ServiceLocator.Resolve<MenusManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
        }

        protected void Start()
        {
            CheckIfApplicationShouldOpenContent();
        }

        protected void OnEnable()
        {
            // IMPORTANT. 
            // Open requests can be terminated if loading process is canceled.
            // We don't need the coroutine status anymore.
            _openningContentCoroutine = null;
        }
        
        [ContextMenu("Check If Application Should Open Content")]
        private void CheckIfApplicationShouldOpenContent()
        {
            // This is responsible for importing the file every time the app opens a file while it is running.
            // If the passed file should be imported see ImportMindMap(string filePath)
            // If the app is opened by opening a file after it was closed see ApplicationCallbacks.Start()
            if (_openningContentCoroutine == null && NativeUtils.IsApplicationOpeningContent)
            {
                // An open map is closed and all UI is cleared before the imported map replaces it.
                if (_mindMapManager.IsMindMapOpenned)
                {
                    _mindMapManager.CloseMap(true);
                    _popupsManager.TerminateAllPopups();
                    _menusManager.TerminateAllMenus();
                }

                _openningContentCoroutine = StartCoroutine(ImportMindMap(ProvidePassedToApplicationCachedFilePath));
            }
        }

        private string ProvidePassedToApplicationCachedFilePath()
        {
            // The passed content is written to a uniquely named cache file, so an earlier import
            // file is not overwritten.
            var cachedFilePath = FileUtils.BuildUniqueFileName(
                _mindMapFileManager.BuildSaveMapFileToCachePath(DefaultImportedFileName));
            NativeUtils.SaveContentPassedToApplication(cachedFilePath);
            return cachedFilePath;
        }

        protected void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                CheckIfApplicationShouldOpenContent();
            }
        }

        public void RequestImportMindMap(string filePath)
        {
            OnRequestImportMindMapResult(filePath);
        }
        
        public void RequestImportMindMap()
        {
            var cachedFilePath = FileUtils.BuildUniqueFileName(
                _mindMapFileManager.BuildSaveMapFileToCachePath(DefaultImportedFileName));

            // If the request is accepted, the result will be a .vrpj file in the cacheDir.
            NativeUtils.ImportMindMap(cachedFilePath, _localizationManager["native_import_mind_map"],
                OnRequestImportMindMapResult);
        }

        private void OnRequestImportMindMapResult(string filePath)
        {
            // An empty path means the user cancelled the native picker.
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            var passFilePathToCache = new CachedFilePathProvider(() => filePath);
                
            _openningContentCoroutine = StartCoroutine(ImportMindMap(passFilePathToCache));
        }

        private IEnumerator ImportMindMap(CachedFilePathProvider cachedFilePathPathProvider)
        {
            // Waiting one frame lets the closing of the map and menus finish before the loading
            // menu is shown.
            yield return null;

            // The progress has four stages: import here, the rest during OpenMap.
            var mindMapLoadingProgress = new LoadingProgressInfo(4);
            var loadingMenu = new LoadingMindMapMenu(mindMapLoadingProgress);
            _menusManager.RequestShowMenu(loadingMenu);

            mindMapLoadingProgress.StartNewStage(_localizationManager[ImportingMindMapStageDescription]);

            // Make sure any previous .vrpj file was terminated.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            var fileName = DefaultImportedFileName;
            var cachedContentFile = cachedFilePathPathProvider();
            var importMindJobData = new ImportMindMapJobData();
            try
            {
                // Every import is saved under the name "Imported"; making it unique is left to the
                // file manager.
                var filePath = _mindMapFileManager.BuildSaveMapFilePath(FileUtils.GetFileName(fileName));
                importMindJobData = _mindMapFileManager.StartImportMindMapJob(filePath, cachedContentFile);
            }
            catch (Exception e)
            {
                // A failure to start the job is reported through the same error path as a failed
                // job.
                importMindJobData.Error = e.ToString();
                importMindJobData.IsFailed = true;
            }
            
            while (!importMindJobData.IsCompleted && !importMindJobData.IsFailed)
            {
                mindMapLoadingProgress.UpdateStageProgress(importMindJobData.Progress);
                yield return null;
            }
            // Collects the garbage left by parsing before the imported map is opened.
            GC.Collect();

            if (string.IsNullOrEmpty(importMindJobData.Error))
            {
                mindMapLoadingProgress.SetCurrentStageCompleted();
                yield return null;

                // The map is opened only if the loading menu is still showing, so an import the
                // user left is not opened over another screen.
                if (loadingMenu == _menusManager.CurrentMenu)
                {
                    _mindMapManager.OpenMap(importMindJobData.ImportedFilePath, mindMapLoadingProgress);
                }
                
                _eventDispatcher.DispatchMindMapImported(importMindJobData.OriginalFormat.ToString());
            }
            else
            {
                mindMapLoadingProgress.CurrentLoadingStageDescription =
                    _localizationManager["loading_mind_map_menu_error_failed_to_import_mind_map"];
                mindMapLoadingProgress.UpdateStageProgress(0);

                Log.Error(importMindJobData.Error);

                // The error stays on screen for ten seconds, on real time so a zero time scale
                // does not hold it.
                yield return new WaitForSecondsRealtime(10f);
                mindMapLoadingProgress.SetFailed();
            }

            _openningContentCoroutine = null;
        }
    }
}
