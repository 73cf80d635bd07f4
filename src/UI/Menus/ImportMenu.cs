/*
 * Controller for the Import menu, which offers import from the device or from Google Drive. The
 * Drive path signs in first when needed, then opens a Drive file picker into a cache path and
 * shows a LoadingGoogleDriveFileMenu that tracks the download. Drive event handlers are subscribed
 * only for the step in progress. They are removed when that step ends, when the view closes, or on
 * Terminate. A successfully opened file closes this menu and is passed to the import manager.
 */
using Scripts.CalsaTo.GoogleDrive;
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
    public class ImportMenu : IImportMenuController
    {
        private EventDispatcher _eventDispatcher;
        private ImportManager _importManager;
        private GoogleDrive _googleDrive;
        private LocalizationManager _localizationManager;
        private MindMapFileManager _mindMapFileManager;        
        private MenusManager _menusManager;
        private ApplicationFileCache _applicationFileCache;

        public ImportMenu()
        {
            _applicationFileCache = ServiceLocator.Resolve<ApplicationFileCache>();
            _menusManager = ServiceLocator.Resolve<MenusManager>();
            _mindMapFileManager = ServiceLocator.Resolve<MindMapFileManager>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _importManager = ServiceLocator.Resolve<ImportManager>();
            _googleDrive = ServiceLocator.Resolve<GoogleDrive>();
        }
        
        public Menus MenuType
        {
            get
            {
                return Menus.ImportMindMap;
            }
        }

        public MenuView View { get; set; }

        public string MenuName
        {
            get
            {
                return "Import";
            }
        }

        public void OnViewClosed()
        {
            // Removing a handler that was never added does nothing on a C# event, so this cleanup
            // is valid whichever step the import reached.
            _googleDrive.OnOpenFileEvent -= OnGoogleDriveFileOpened;
            _googleDrive.OnUserSignInEvent -= OnUserSignInCompleted;
            _googleDrive.OnOpenFileCancelledEvent -= OnOpenFileCancelledEvent;
        }

        public void Terminate()
        {
            _googleDrive.OnOpenFileEvent -= OnGoogleDriveFileOpened;
            _googleDrive.OnUserSignInEvent -= OnUserSignInCompleted;
            _googleDrive.OnOpenFileCancelledEvent -= OnOpenFileCancelledEvent;
        }

        public void OnImportFromGoogleDrive()
        {
            if( _googleDrive.IsUserSignedIn )
            {
                OpenFile();
            }
            else
            {
                // Subscribed before SignIn so the result is caught. The handler unsubscribes
                // itself and opens the picker only if sign-in succeeded.
                _googleDrive.OnUserSignInEvent += OnUserSignInCompleted;
                _googleDrive.SignIn();
            }
        }

        private void OpenFile()
        {
            // Handlers are attached before OpenFile is called, so a result raised during the call
            // is still received.
            _googleDrive.OnOpenFileEvent += OnGoogleDriveFileOpened;
            _googleDrive.OnOpenFileCancelledEvent += OnOpenFileCancelledEvent;
            // Passes the target cache path, the localized picker title and the default mind map
            // file extension.
            _googleDrive.OpenFile( _applicationFileCache.GenerateUniqueCacheFilePath(), OpenFileTitle, _mindMapFileManager.DefaultMindMapFileExtension );

			// One stage is started here, labelled with the localized percent string; the loading
			// menu updates that stage from Drive progress events.
			LoadingProgressInfo loadingProgressInfo = new LoadingProgressInfo( 1 );
			loadingProgressInfo.StartNewStage( _localizationManager["progress_in_percents"] );
			LoadingGoogleDriveFileMenu newMenu = new LoadingGoogleDriveFileMenu( loadingProgressInfo );
			// The loading menu subscribes to the same Drive events in its own constructor, so both
			// menus receive the open result.
			_menusManager.RequestShowMenu( newMenu );
        }

        private void OnOpenFileCancelledEvent()
        {
            _googleDrive.OnOpenFileCancelledEvent -= OnOpenFileCancelledEvent;
            _googleDrive.OnOpenFileEvent -= OnGoogleDriveFileOpened;
        }

        private void OnGoogleDriveFileOpened( string filePath )
        {
            // Handlers are removed first, so a single open result is handled once whether or not
            // it carries a path.
            _googleDrive.OnOpenFileCancelledEvent -= OnOpenFileCancelledEvent;
            _googleDrive.OnOpenFileEvent -= OnGoogleDriveFileOpened;

            // A null or empty path means no file was opened, and this menu is left open.
            if (!string.IsNullOrEmpty(filePath))
            {                
                _menusManager.RequestClose( this );   
                _importManager.RequestImportMindMap(filePath);
            }
        }

        private void OnUserSignInCompleted( bool isSignedIn )
        {
            _googleDrive.OnUserSignInEvent -= OnUserSignInCompleted;

            if( isSignedIn )
            {                
                OpenFile();
            }
        }

        public void OnImportFromDevice()
        {                        
            // Only the device path reports a user action before importing; the Drive path does
            // not.
            _eventDispatcher.DispatchOnUserAction( UserAction.ImportMindMapActivated );
            _importManager.RequestImportMindMap();            
        }

        public string OpenFileTitle
        {
            get
            {
                return _localizationManager["native_import_mind_map"];
            }
        }
    }
}
