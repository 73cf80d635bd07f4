/*
 * Carries a link URL into the web-link dialog and its result back out. A null or empty starting
 * URL marks a new link, and Complete clears the handlers before invoking them, so it fires once.
 */
using System;

namespace Scripts.UI.Popups
{
    public class AddWebLinkRequest
    {
        public readonly bool IsNewWebLink;
        public string Url;

        public bool IsRequestProcessed;
        public bool IsUrlChanged;

        public AddWebLinkRequest(string url)
        {
            IsNewWebLink = string.IsNullOrEmpty(url);
            Url = url;
        }

        public event Action<AddWebLinkRequest> OnCompletedEvent;

        public void Complete()
        {
            if (OnCompletedEvent != null)
            {
                var completed = OnCompletedEvent;
                OnCompletedEvent = null;

                completed(this);
            }
        }
    }
}
