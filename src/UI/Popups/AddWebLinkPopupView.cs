/*
 * Unity view for the web-link dialog: it forwards button clicks and text edits to its controller,
 * hosts an embedded UniWebView inside a container rect, and reports page navigation back.
 * Navigation is caught both by the page-started event and by checking the web view's URL each
 * frame, with _lastUrl suppressing repeats. The web view is created on Initialize, recreated on
 * demand by LoadWebPage, and destroyed on close.
 */
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class AddWebLinkPopupView : PopupView
    {
        [SerializeField] private Button _actionButton = null;
        [SerializeField] private TextMeshProUGUI _actionButtonText = null;
        [SerializeField] private InputFieldWithCustomKeyboard _inputField = null;
        [SerializeField] private RectTransform _webViewContainer = null;

        private UniWebView _webView;
        /// <summary>
        /// Last URL loaded or reported, so Update notifies the controller only when the web view's
        /// URL actually changes.
        /// </summary>
        private string _lastUrl;
        private bool _isWebViewShown;

        private IAddWebLinkPopupController _controller;

        public override Popups PopupType => Popups.AddWebLink;

        public override IPopupController Controller
        {
            get => _controller;
            set => _controller = value as IAddWebLinkPopupController;
        }

        public string ActionButtonText
        {
            set => _actionButtonText.text = value;
        }

        public bool IsActionButtonInteractable
        {
            set => _actionButton.interactable = value;
        }

        public string Url
        {
            get => _inputField.text;
            set => _inputField.text = value;
        }

        public override void Initialize()
        {
            // Copies the controller's current button state before the web view exists, then lets
            // the controller load any starting page.
            _inputField.text = _controller.Url;
            ActionButtonText = _controller.ActionButtonText;
            IsActionButtonInteractable = _controller.IsActionButtonInteractable;

            CreateWebView();
            _controller.OnViewInitialized();
        }

        public override void Close()
        {
            // The controller is told first, so the request completes before the view and its web
            // view go away.
            _controller.OnBeforePopupClose();
            base.Close();

            if (_webView.NotNull())
            {
                DestroyWebView();
            }
        }

        private void DestroyWebView()
        {
            Destroy(_webView);
            _webView = null;
        }

        public void LoadWebPage()
        {
            if (_webView.IsNull())
            {
                CreateWebView();
            }

            var trimmed = Url.Trim(' ');

            if (!trimmed.StartsWith("http://") && !trimmed.StartsWith("https://"))
            {
                trimmed = "https://" + trimmed;
            }

            _webView.Load(trimmed);
            // Recording the loaded URL keeps the next Update from reporting this load back as a
            // navigation unless the web view ends up elsewhere.
            _lastUrl = trimmed;
        }

        private void CreateWebView()
        {
            // The web view is added as a component on the container and placed from its
            // RectTransform.
            _webView = _webViewContainer.gameObject.AddComponent<UniWebView>();
            _webView.ReferenceRectTransform = _webViewContainer;
            _webView.SetShowToolbar(false, false, true, false);
            _webView.SetOpenLinksInExternalBrowser(false);
            _webView.SetShowSpinnerWhileLoading(false);
            _webView.SetHorizontalScrollBarEnabled(true);
            _webView.SetVerticalScrollBarEnabled(true);
            _webView.SetZoomEnabled(true);

            _webView.Show();

            _isWebViewShown = true;

            // When the web view asks to close, it is destroyed and the reference cleared, so a
            // later LoadWebPage builds a new one.
            _webView.OnShouldClose += view =>
            {
                DestroyWebView();
                return true;
            };

            _webView.OnPageStarted += (view, url) =>
            {
                // The input field is updated before the controller hears of the navigation, so the
                // controller's state decision comes last.
                Url = url;
                _controller.OnNavigatedTo(url);
            };
        }

        private void Awake()
        {
            _actionButton.onClick.AddListener(OnActionButtonClicked);
            _inputField.onValueChanged.AddListener(OnUrlEdited);
        }

        private void OnDestroy()
        {
            if (_actionButton != null)
            {
                _actionButton.onClick.RemoveAllListeners();
            }

            if (_inputField != null)
            {
                _inputField.onValueChanged.RemoveAllListeners();
            }
        }

        private void OnUrlEdited(string url)
        {
            _controller.OnUrlEdited(url);
        }

        private void OnActionButtonClicked()
        {
            _controller.OnActionClicked();
        }

        private void Update()
        {
            if (_webView.IsNull())
            {
                return;
            }

            // Each frame the web view's URL is compared with the last one seen. An empty URL is
            // ignored, and a new one updates the field and notifies the controller once.
            var url = _webView.Url;

            if (!string.IsNullOrEmpty(url) && url != _lastUrl)
            {
                _lastUrl = url;
                Url = url;
                _controller.OnNavigatedTo(url);
            }
        }
    }
}
