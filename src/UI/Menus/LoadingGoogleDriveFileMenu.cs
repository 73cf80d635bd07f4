/*
 * Loading menu that mirrors a Google Drive file download into a LoadingProgressInfo. Progress
 * events update the stage, an opened path completes it, a null or empty path marks it failed, and
 * a cancel marks it cancelled. ProcessNewProgressValue reacts to the tracker's state by closing
 * the menu: at once on completion or cancel, or three seconds after showing a failure message.
 * Closing the view before loading completes cancels the Drive request. The Drive handlers are
 * removed on close, on terminate and on failure.
 */
using Scripts.CalsaTo.GoogleDrive;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UniRx;
using System;

namespace Scripts.UI.Menus
{
    public class LoadingGoogleDriveFileMenu : LoadingMenuBase
    {
        private LocalizationManager _localizationManager;
        private MenusManager _menusManager;
        private GoogleDrive _googleDrive;

        public LoadingGoogleDriveFileMenu( LoadingProgressInfo loadingProgressInfo ) : base( loadingProgressInfo )
        {
            _googleDrive = ServiceLocator.Resolve<GoogleDrive>();
            // Subscribes in the constructor, so this menu receives Drive events from the moment it
            // is created, before its view is shown.
            _googleDrive.OnOpenFileEvent += OnOpenFileCompleted;
            _googleDrive.OnOpenFileProgressEvent += OnOpenFileUpdateProgress;
            _googleDrive.OnOpenFileCancelledEvent += OnOpenFileCancelledEvent;
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _menusManager = ServiceLocator.Resolve<MenusManager>();
        }

        private void OnOpenFileCancelledEvent()
        {
            LoadingProgressInfo.SetCancelled();
        }

        private void OnOpenFileUpdateProgress( float progress )
        {
            LoadingProgressInfo.UpdateStageProgress( progress );
        }

        private void OnOpenFileCompleted( string filePath )
        {
            // A null or empty path is the failure signal from the Drive open.
            if( string.IsNullOrEmpty( filePath ) )
            {
                LoadingProgressInfo.SetFailed();
            }
            else
            {
                LoadingProgressInfo.SetCurrentStageCompleted();
            }
        }

        public override void OnViewClosed()
        {
            base.OnViewClosed();
            // Only an unfinished download is cancelled; a completed one is left alone.
            if( !LoadingProgressInfo.IsLoadingCompleted )
            {
                _googleDrive.CancelOpenFileRequest();
            }
            UnsubscribeFromOpenFileEvents();
        }

        public override void Terminate()
        {
            base.Terminate();
            UnsubscribeFromOpenFileEvents();
        }

        public override Menus MenuType
        {
            get
            {
                return Menus.LoadingMindMap;
            }
        }

        public override string MenuName
        {
            get
            {
                return "Loading Google Drive File";
            }
        }

        protected override string HintText
        {
            get
            {
                return _localizationManager["loading_google_drive_file_menu_hint"];
            }
        }

        protected override void ProcessNewProgressValue()
        {
            if( LoadingProgressInfo.IsFailed )
            {
                // Unsubscribes at once, so no further Drive events change the failed tracker
                // during the delay.
                UnsubscribeFromOpenFileEvents();
                // Progress is reset to zero, and the bar shows the localized failure text in place
                // of a percentage.
                MenuView.Progress = 0;
                MenuView.ProgressBarText = _localizationManager["failed_to_download"];

                Observable.Timer( TimeSpan.FromSeconds( 3 ) )
                        .Subscribe( _ =>
                        {
                            // Checked when the timer fires, so the close is requested only while a
                            // view is still attached after the three-second delay.
                            if( View.NotNull() )
                            {
                                _menusManager.RequestClose( this );
                            }
                        } );
            }
            else if( LoadingProgressInfo.IsLoadingCompleted || LoadingProgressInfo.IsCancelled )
            {                
                _menusManager.RequestClose( this );
            }
        }

        private void UnsubscribeFromOpenFileEvents()
        {
            _googleDrive.OnOpenFileEvent -= OnOpenFileCompleted;
            _googleDrive.OnOpenFileProgressEvent -= OnOpenFileUpdateProgress;
            _googleDrive.OnOpenFileCancelledEvent -= OnOpenFileCancelledEvent;
        }
    }
}
