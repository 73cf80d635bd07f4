/*
 * Shows a node's hyperlinks in a fixed set of link items and forwards edit, remove, add and
 * confirm clicks to the controller. Initialize first lets the controller apply any pending
 * web-link result, then fills the items, drives the animator with the link count and toggles the
 * premium indicator. Before hiding or confirming, the item texts are pushed back to the controller
 * so its list matches what is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    [RequireComponent(typeof(EditHyperlinksPopupViewAnimations))]
    public class EditHyperlinksPopupView : PopupView
    {
        [SerializeField] WebLinkItem[] _webLinkItems;

        [SerializeField] Button _confirmButton;
        [SerializeField] Button _addHyperlinkButton;
        [SerializeField] GameObject _premiumIndicator;

        IEditHyperlinksPopupController _controller;
        int _showedHyperlinksCount;
        EditHyperlinksPopupViewAnimations _editHyperlinksPopupViewAnimations;

        public override IPopupController Controller
        {
            get => _controller;
            set => _controller = value as IEditHyperlinksPopupController;
        }
        public override Popups PopupType => Popups.EditHyperlinks;

        public override void Initialize()
        {
            _controller.OnBeforePopupInitialized();

            // show all saved hyperlinks
            for (int i = 0; i < _webLinkItems.Length; i++)
            {
                // Items past the controller's count are blanked, and links beyond the number of
                // items are not shown.
                _webLinkItems[i].UrlText.text = i < _controller.Hyperlinks.Count ? _controller.Hyperlinks[i] : string.Empty;
            }

            _showedHyperlinksCount = _controller.Hyperlinks.Count;

            // show hyperlinks that are active
            _editHyperlinksPopupViewAnimations.Init(_showedHyperlinksCount);

            // hide premium indicator if needed
            _premiumIndicator.SetActive(_controller.ShouldShowPremiumIndicator);
        }

        public override void Hide()
        {
            SubmitHyperlinkValues();
            base.Hide();
        }

        protected void Awake()
        {
            _editHyperlinksPopupViewAnimations = GetComponent<EditHyperlinksPopupViewAnimations>();

            _confirmButton.onClick.AddListener(OnConfirmChanges);
            _addHyperlinkButton.onClick.AddListener(OnAddHyperlinkClicked);

            foreach (WebLinkItem webLinkItem in _webLinkItems)
            {
                webLinkItem.OnEditClickedEvent += OnEditWebLinkClicked;
                webLinkItem.OnRemoveClickedEvent += OnRemoveLinkClicked;
            }
        }

        void OnRemoveLinkClicked(WebLinkItem item)
        {
            // The item's ItemIndex serves as the position in the controller's list.
            _controller.OnRemoveLink(item.ItemIndex);
        }

        void OnEditWebLinkClicked(WebLinkItem item)
        {
            _controller.OnEditWebLink(item.ItemIndex);
        }

        void OnAddHyperlinkClicked()
        {
            _controller.OnAddHyperlink();
        }

        void OnConfirmChanges()
        {
            if(_controller != null)
            {
                // Values are submitted before confirming because OnConfirmChanges compares the
                // controller's list with the node.
                SubmitHyperlinkValues();
                _controller.OnConfirmChanges();
            }
        }

        void SubmitHyperlinkValues()
        {
            // Empty item texts are skipped, so blank slots drop out and the remaining links keep
            // their item order; e.g. texts ["a", "", "b"] give ["a", "b"].
            List<string> hyperlinkValues = new List<string>();

            foreach (WebLinkItem webLinkItem in _webLinkItems)
            {
                if(!string.IsNullOrEmpty(webLinkItem.UrlText.text))
                {
                    hyperlinkValues.Add(webLinkItem.UrlText.text);
                }
            }

            _controller.UpdateHyperlinkValues(hyperlinkValues);
        }
    }
}
