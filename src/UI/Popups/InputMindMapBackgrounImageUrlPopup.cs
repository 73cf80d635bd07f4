/*
 * URL input popup for a mind map background. Confirming starts a URL image import, closes the
 * input and shows a downloading popup that holds the returned request. Voice input is hidden and
 * the field starts empty.
 */
using Scripts.MindMap.Data;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class InputMindMapBackgrounImageUrlPopup : InputPopupBase
    {
        private readonly PopupsManager _popupsManager;
        private readonly ImportImageManager _importImageManager;
        
        public InputMindMapBackgrounImageUrlPopup()
        {
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
        }

        public override string PopupName => "Input Mind Map Background Image Url";
        public override bool ShouldShowVoiceInput => false;
        public override string TitleText => LocalizationManager["add_image_url_popup_title"];
        
        protected override void OnConfirmedChanges(string newTextValue)
        {
            // The two extra arguments are passed as null. The request is created before the view
            // closes so it can be handed to the downloading popup.
            var request = _importImageManager.RequestUrlImageImport(newTextValue, null, null);
            View.Close();

            var loaderView = new DownloadingMindMapBackgroundImagePopup(request);
            _popupsManager.RequestShowPopup(loaderView);
        }

        public override string DefaultText => string.Empty;
        public override string VoiceInputPrompt => string.Empty;
        public override string VoiceInputNotSupportedPrompt => string.Empty;
    }
}
