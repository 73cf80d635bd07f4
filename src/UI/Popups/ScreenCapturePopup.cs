/*
 * Acts as the controller for the screen capture popup. It keeps the user's choice between two
 * captured image files and, on save, closes the view and passes the chosen file to the native
 * share call.
 */
using Scripts.Localization;
using Scripts.Native;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class ScreenCapturePopup : IScreenCapturePopupConotroller
    {
        private readonly string _transparentImageFile;
        private readonly string _imageWithBackgroundFile;
        private readonly LocalizationManager _localizationManager;

        public ScreenCapturePopup(string transparentImageFile, string imageWithBackgroundFile)
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _transparentImageFile = transparentImageFile;
            _imageWithBackgroundFile = imageWithBackgroundFile;
        }

        public Popups PopupType
        {
            get { return Popups.ScreenCapture; }
        }

        private ScreenCapturePopupView _view;

        public PopupView View
        {
            get { return _view; }
            set { _view = value as ScreenCapturePopupView; }
        }

        public string PopupName
        {
            get { return "Screen Capture"; }
        }

        public void Terminate()
        {
        }

        /// <summary>
        /// Written by the view's selection buttons. False, the default, selects the image with
        /// background.
        /// </summary>
        public bool IsTransparentSelected { get; set; }

        public void OnSaveClicked()
        {

            // The view is closed before sharing starts. View must be assigned, or this line
            // throws.
            View.Close();
            var filePath = IsTransparentSelected
                ? _transparentImageFile
                : _imageWithBackgroundFile;
            // The same file name is passed as all three text arguments of the share call.
            var name = FileUtils.GetFileName(filePath);
            NativeUtils.ShareFile(filePath, name, name, name);
        }
    }
}
