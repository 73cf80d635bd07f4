/*
 * URL input popup for a node image. Confirming starts a URL image import and replaces the input
 * with a downloading popup that receives both the target node and the request. The title comes
 * from the localization manager, voice input is hidden and the field starts empty.
 */
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class InputNodeImageUrlPopup : InputPopupBase
    {
        private readonly LayoutNode _node;
        private readonly PopupsManager _popupsManager;
        private readonly ImportImageManager _importImageManager;
        
        public InputNodeImageUrlPopup(LayoutNode node)
        {
            _node = node;
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
        }

        public override string PopupName => "Input Node Image Url";
        public override bool ShouldShowVoiceInput => false;
        public override string TitleText => LocalizationManager["add_image_url_popup_title"];
        
        protected override void OnConfirmedChanges(string newTextValue)
        {
            // The node stored at construction is passed on with the request, so the downloading
            // popup knows which node the image is for.
            var request = _importImageManager.RequestUrlImageImport(newTextValue, null, null);
            View.Close();
            
            var loaderView = new DownloadingNodeImagePopup(_node, request);
            _popupsManager.RequestShowPopup(loaderView);
        }

        public override string DefaultText => string.Empty;
        public override string VoiceInputPrompt => string.Empty;
        public override string VoiceInputNotSupportedPrompt => string.Empty;
    }
}
