/*
 * Controls the hyperlink editing popup for one mind-map node, working on a copy of the node's
 * links so nothing changes until confirmation. Editing or adding a link opens a separate web-link
 * popup with a shared request object and remembers the target index. When this popup's view
 * initializes again it calls OnBeforePopupInitialized, which applies the request's result once.
 * Confirming trims and compares the links and, only if they differ from the node, executes an edit
 * command on a cloned node.
 */
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using System.Collections.Generic;

namespace Scripts.UI.Popups
{
    public class EditHyperlinksPopup : IEditHyperlinksPopupController
    {
        public Popups PopupType => Popups.EditHyperlinks;

        public PopupView View
        {
            get => _view;
            set => _view = value as EditHyperlinksPopupView;
        }
        
        public string PopupName => "Edit Hyperlink";

        public void Terminate()
        {
        }

        /// <summary>
        /// True once one link exists without the MultipleLinks unlock, the same condition under
        /// which OnAddHyperlink opens the premium packs popup instead.
        /// </summary>
        public bool ShouldShowPremiumIndicator => Hyperlinks.Count > 0 && !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.MultipleLinks);

        public void OnRemoveLink(int index)
        {
            // After removal the view is reinitialized so the items show the shortened list.
            if (index < Hyperlinks.Count)
            {
                Hyperlinks.RemoveAt(index);
                View.Initialize();
            }
        }

        public List<string> Hyperlinks { get; private set; }

        EditHyperlinksPopupView _view;
        readonly LayoutNode _node;
        readonly PremiumFeaturesManager _premiumFeaturesManager;
        readonly MindMapCommander _commander;
        readonly PopupsManager _popupsManager;
        readonly PopupsFactory _popupsFactory;

        AddWebLinkRequest _addWebLinkRequest;
        int _editWebLinkIndex;


        public EditHyperlinksPopup(LayoutNode node)
        {
            _node = node;

            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
            _commander = ServiceLocator.Resolve<MindMapCommander>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _popupsFactory = ServiceLocator.Resolve<PopupsFactory>();

            // Copied so that edits stay local until OnConfirmChanges.
            Hyperlinks = new List<string>(_node.Hyperlinks);
        }

        public void OnBeforePopupInitialized()
        {
            // The request is applied only when the web-link popup processed it and the url
            // changed. It is cleared afterwards in every case, so a repeated initialization does
            // not apply it twice.
            if (_addWebLinkRequest != null && _addWebLinkRequest.IsRequestProcessed && _addWebLinkRequest.IsUrlChanged)
            {
                // if the url is empty, the action is considered to be removing it
                if(string.IsNullOrEmpty(_addWebLinkRequest.Url))
                {
                    // An emptied new link was never in the list, so there is nothing to remove.
                    if(!_addWebLinkRequest.IsNewWebLink)
                    {
                        Hyperlinks.RemoveAt(_editWebLinkIndex);
                    }
                }

                // if the previous item was edited then update the url
                else if (_editWebLinkIndex < Hyperlinks.Count)
                {
                    Hyperlinks[_editWebLinkIndex] = _addWebLinkRequest.Url;
                }
                // otherwise add a new web link
                else
                {
                    Hyperlinks.Add(_addWebLinkRequest.Url);
                }
            }

            _addWebLinkRequest = null;
        }

        public void OnEditWebLink(int index)
        {
            if(index < Hyperlinks.Count)
            {
                _editWebLinkIndex = index;
                _addWebLinkRequest = new AddWebLinkRequest(Hyperlinks[index]);
                _popupsManager.RequestShowPopup(new AddWebLinkPopup(_addWebLinkRequest));
            }
        }

        public void OnAddHyperlink()
        {
            // premium feature detected
            if (Hyperlinks.Count >= 1 && !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.MultipleLinks))
            {
                _popupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.None));
                return;
            }

            // Pointing one past the end makes OnBeforePopupInitialized append the result; e.g.
            // with 2 links the index is 2, which is not below Count.
            _editWebLinkIndex = Hyperlinks.Count;
            _addWebLinkRequest = new AddWebLinkRequest(null);
            _popupsManager.RequestShowPopup(new AddWebLinkPopup(_addWebLinkRequest));
        }

        public void OnConfirmChanges()
        {
            View.Close();
            // A count difference alone marks a change; otherwise each trimmed entry is compared in
            // order, so ["a "] against a node holding ["a"] yields no command.
            bool isHyperlinkChanged = Hyperlinks.Count != _node.Hyperlinks.Count;

            for (int i = 0; i < Hyperlinks.Count; i++)
            {
                Hyperlinks[i] = Hyperlinks[i].Trim();
                if (i >= _node.Hyperlinks.Count || Hyperlinks[i] != _node.Hyperlinks[i])
                {
                    isHyperlinkChanged = true;
                }
            }

            if (isHyperlinkChanged)
            {
                LayoutNode node = _node.Clone();
                node.Hyperlinks = Hyperlinks;
                var command = new EditNodeCommand(_node, node);
                _commander.Execute(command);
            }
        }

        public void UpdateHyperlinkValues(List<string> hyperlinkValues)
        {
            Hyperlinks = hyperlinkValues;
        }
    }
}
