/*
 * Fills a row of background choices from a button pool and tracks which one is selected. Setup
 * returns all pooled buttons and unsubscribes the old ones. It then borrows one button per data
 * entry in array order, subscribes to its selection event and records the entry flagged as
 * selected. A click goes through OnItemSelected, which clears the previous selection before
 * marking the new one. UpdatedSelectionIndicators rebuilds _selectedButton from the buttons' own
 * state. The add-custom button only forwards to OnAddCustomBackgroundEvent.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    public class MindMapBackgroundSelectionItem : CachedBehaviour
    {
        public event Action OnAddCustomBackgroundEvent;

        [SerializeField] private GameObjectPool _selectButtonsPool;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] public TextMeshProUGUIScroller Scroller;
        [SerializeField] private Button _addCustomBackgroundButton;
        [SerializeField] private Image _premiumIndicatorImage;

        private SelectBackgroundItemButton _selectedButton;
        private readonly List<SelectBackgroundItemButton> _activeButtons = new List<SelectBackgroundItemButton>();

        public bool ShowPremiumIndicator { set => _premiumIndicatorImage.gameObject.SetActive(value); }

        private void Awake()
        {
            _addCustomBackgroundButton.onClick.AddListener(OnAddCutomBackgroundClicked);
        }

        public void Setup(string text, SelectBackgroundButtonData[] buttons)
        {
            _text.text = text;
            _text.ForceMeshUpdate();

            _selectButtonsPool.ReturnAll();
            // Unsubscribing before clearing the list stops a button that is borrowed again from
            // calling OnItemSelected twice after it is resubscribed below.
            _activeButtons.ForEach(button => button.OnSelectedAction -= OnItemSelected);
            _activeButtons.Clear();

            // The counter sets each button's sibling index, so the on-screen order follows the
            // data array regardless of which pooled objects come back.
            var i = 0;
            foreach (var buttonData in buttons)
            {
                var button = _selectButtonsPool.Borrow<SelectBackgroundItemButton>();
                button.Setup(buttonData);
                button.OnSelectedAction += OnItemSelected;
                button.CachedTransform.SetSiblingIndex(i++);
                _activeButtons.Add(button);

                // If several entries are flagged as selected, the last one becomes the tracked
                // selection.
                if (buttonData.IsSelected)
                {
                    _selectedButton = button;
                }
            }

            Scroller.ResetTextPosition();
        }

        public void UpdatedSelectionIndicators()
        {
            // Reset first, so that if no button reports itself selected after refreshing, nothing
            // stays tracked.
            _selectedButton = null;
            for (int i = 0; i < _activeButtons.Count; i++)
            {
                var button = _activeButtons[i];
                button.UpdateSelectionState();
                if (button.IsSelected)
                {
                    _selectedButton = button;
                }
            }
        }

        private void OnItemSelected(SelectBackgroundItemButton selectItemButton)
        {
            // Deselecting the previous button keeps at most one marked. Clicking the already
            // selected button sets it false and then true again.
            if (_selectedButton != null)
            {
                _selectedButton.IsSelected = false;
            }

            _selectedButton = selectItemButton;
            _selectedButton.IsSelected = true;
        }

        private void OnAddCutomBackgroundClicked()
        {
            // The null check skips the call when nothing has subscribed.
            if (OnAddCustomBackgroundEvent != null)
            {
                OnAddCustomBackgroundEvent();
            }
        }
    }
}
