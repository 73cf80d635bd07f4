/*
 * Drives the web-link dialog as a small state machine over one action button. Typing picks Visit
 * or Search, depending on whether the text looks like a URL; empty input picks Disabled or Remove.
 * Pressing Visit or Search loads the page, turning plain text into a Google search, and moves to
 * Add or Change; navigation inside the web view jumps straight there. Add, Change and Remove write
 * the result into the shared request and ask the popups manager to close. OnBeforePopupClose then
 * flags whether the URL changed and completes the request.
 */
using System;
using System.Text.RegularExpressions;
using Scripts.Localization;
using Scripts.UI.Popups;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class AddWebLinkPopup : IAddWebLinkPopupController
    {
        /// <summary>
        /// Disabled is the field's starting value. After an edit or navigation, empty input gives
        /// Disabled for a new link and Remove for an existing one.
        /// </summary>
        private enum ActionButtonState
        {
            Disabled,
            Visit,
            Search,
            Add,
            Change,
            Remove,
        }

        private readonly AddWebLinkRequest _request;
        private readonly LocalizationManager _localizationManager;
        /// <summary>
        /// Treats text as a URL when it has no spaces and a dot after at least one word, dot, colon
        /// or slash character: "example.com" matches, while "hello world" and "hello" do not.
        /// </summary>
        private readonly Regex _isUrlRegex = new Regex(@"^[\w\.:\/]+\.[\S]+$");

        private ActionButtonState _actionButtonState;

        private AddWebLinkPopupView _view;
        private readonly PopupsManager _popupsManager;

        public string Url { get; private set; }

        /// <summary>
        /// Snapshot of the starting URL, compared at close to tell whether Add, Change or Remove
        /// altered the request.
        /// </summary>
        private readonly string _initialUrl;

        public AddWebLinkPopup(AddWebLinkRequest request)
        {
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();

            _request = request;
            Url = _request.Url;
            _initialUrl = _request.Url;
        }

        public Popups PopupType => Popups.AddWebLink;

        public PopupView View
        {
            get => _view;
            set => _view = value as AddWebLinkPopupView;
        }

        public string PopupName => "Add Web Link";

        public string ActionButtonText { get; private set; }

        public bool IsActionButtonInteractable { get; private set; }

        /// <summary>
        /// Called from the view's Close. A removal counts as a change for an existing link, because
        /// the null URL differs from the initial one.
        /// </summary>
        public void OnBeforePopupClose()
        {
            if (_request.Url != _initialUrl)
            {
                _request.IsUrlChanged = true;
            }

            _request.Complete();
        }

        public void OnViewInitialized()
        {
            // The view must already be assigned, since UpdateActionButton writes to it; an
            // existing link's page is loaded at once.
            UpdateActionButton();

            if (!string.IsNullOrEmpty(Url))
            {
                _view.LoadWebPage();
            }
        }

        public void Terminate()
        {
        }

        public void OnActionClicked()
        {
            switch (_actionButtonState)
            {
                case ActionButtonState.Visit:
                case ActionButtonState.Search:

                    // Plain text that fails the URL pattern becomes a Google search: "red apples"
                    // gives a query of red%20apples.
                    if (!_isUrlRegex.IsMatch(Url))
                    {
                        Url = $"https://www.google.com/search?q={Uri.EscapeDataString(Url)}";
                    }

                    _view.Url = Url;
                    _view.LoadWebPage();

                    // Set after the view URL is written, so any edit callback raised by that write
                    // cannot leave the button on Visit or Search.
                    _actionButtonState = _request.IsNewWebLink
                        ? ActionButtonState.Add
                        : ActionButtonState.Change;

                    UpdateActionButton();

                    break;

                case ActionButtonState.Add:
                case ActionButtonState.Change:

                    // Stores the typed URL as the result and marks the request processed before
                    // asking the manager to close.
                    _request.Url = Url;
                    _request.IsRequestProcessed = true;

                    _popupsManager.RequestClose(this);

                    break;

                case ActionButtonState.Remove:

                    // Remove clears the URL to null; this state is reachable only for an existing
                    // link whose input was emptied.
                    _request.Url = null;
                    _request.IsRequestProcessed = true;

                    _popupsManager.RequestClose(this);

                    break;
            }
        }

        /// <summary>
        /// Only chooses the next state; nothing is loaded until the button is pressed.
        /// </summary>
        public void OnUrlEdited(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                _actionButtonState = _request.IsNewWebLink
                    ? ActionButtonState.Disabled
                    : ActionButtonState.Remove;
            }
            else
            {
                _actionButtonState = _isUrlRegex.IsMatch(url)
                    ? ActionButtonState.Visit
                    : ActionButtonState.Search;
            }

            Url = url;
            UpdateActionButton();
        }

        /// <summary>
        /// Reached when the web view navigates, so the page URL is taken as a ready result and the
        /// button skips straight to Add or Change.
        /// </summary>
        public void OnNavigatedTo(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                _actionButtonState = _request.IsNewWebLink
                    ? ActionButtonState.Disabled
                    : ActionButtonState.Remove;
            }
            else
            {
                _actionButtonState = _request.IsNewWebLink
                    ? ActionButtonState.Add
                    : ActionButtonState.Change;
            }

            Url = url;
            UpdateActionButton();
        }

        /// <summary>
        /// Mirrors each state into both the controller's own properties, which the view reads in
        /// Initialize, and the view itself. Disabled keeps the search label but turns the button
        /// off.
        /// </summary>
        private void UpdateActionButton()
        {
            switch (_actionButtonState)
            {
                case ActionButtonState.Disabled:

                    IsActionButtonInteractable = _view.IsActionButtonInteractable = false;
                    ActionButtonText = _view.ActionButtonText = _localizationManager["search"];

                    break;

                case ActionButtonState.Add:

                    IsActionButtonInteractable = _view.IsActionButtonInteractable = true;
                    ActionButtonText = _view.ActionButtonText = _localizationManager["add"];

                    break;

                case ActionButtonState.Change:

                    IsActionButtonInteractable = _view.IsActionButtonInteractable = true;
                    ActionButtonText = _view.ActionButtonText = _localizationManager["change"];

                    break;

                case ActionButtonState.Search:

                    IsActionButtonInteractable = _view.IsActionButtonInteractable = true;
                    ActionButtonText = _view.ActionButtonText = _localizationManager["search"];

                    break;

                case ActionButtonState.Visit:

                    IsActionButtonInteractable = _view.IsActionButtonInteractable = true;
                    ActionButtonText = _view.ActionButtonText = _localizationManager["visit"];

                    break;

                case ActionButtonState.Remove:

                    IsActionButtonInteractable = _view.IsActionButtonInteractable = true;
                    ActionButtonText = _view.ActionButtonText = _localizationManager["remove"];

                    break;
            }
        }
    }
}
