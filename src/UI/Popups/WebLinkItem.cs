/*
 * List entry for one web link. It holds the URL label and the entry's index, and turns clicks on
 * its edit and remove buttons into events that pass the item itself. One listener can therefore
 * serve every entry and tell the entries apart by ItemIndex or UrlText.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class WebLinkItem : MonoBehaviour
    {
        public TextMeshProUGUI UrlText;

        [SerializeField]
        private Button EditButton;

        [SerializeField]
        private Button RemoveButton;

        /// <summary>
        /// Set by whoever fills the list; nothing here changes it.
        /// </summary>
        public int ItemIndex;

        public event Action<WebLinkItem> OnEditClickedEvent;

        public event Action<WebLinkItem> OnRemoveClickedEvent;

        private void Awake()
        {
            EditButton.onClick.AddListener(OnEditButtonClicked);
            RemoveButton.onClick.AddListener(OnRemoveButtonClicked);
        }

        /// <summary>
        /// Does nothing when no listener is subscribed.
        /// </summary>
        private void OnRemoveButtonClicked()
        {
            if (OnRemoveClickedEvent != null)
            {
                OnRemoveClickedEvent(this);
            }
        }

        private void OnEditButtonClicked()
        {
            if (OnEditClickedEvent != null)
            {
                OnEditClickedEvent(this);
            }
        }
    }
}
