/*
 * Shows one mind map action as an icon, a label and an optional premium marker, and forwards
 * clicks to the action data. Setup has to run before the first click, because OnClicked calls
 * _data directly. IsEnabled chooses between the enabled and disabled colour pairs for both the
 * icon and the text, and also sets whether the button is interactable.
 */
using Scripts.UI.Popups;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    public class MindMapPopupButton : CachedBehaviour
    {
        [SerializeField] private Image _actionImage;
        [SerializeField] private Image _premiumFeatureIndicator;
        [SerializeField] private TextMeshProUGUI _actionName;
        [SerializeField] private Button _button;
        [SerializeField] public TextMeshProUGUIScroller Scroller;
        [SerializeField] private Color _textEnabledColor;
        [SerializeField] private Color _textDisabledColor;
        [SerializeField] private Color _iconEnabledColor;
        [SerializeField] private Color _iconDisabledColor;

        private MindMapActionButtonData _data;

        protected void Awake()
        {
            _button.onClick.AddListener(OnClicked);
        }

        protected void OnDestroy()
        {
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();
            }
        }

        private void OnClicked()
        {
            _data.OnClicked();
        }

        public void Setup(MindMapActionButtonData data)
        {
            _data = data;
            _actionImage.sprite = _data.Icon;
            _actionImage.color = data.IsEnabled ? _iconEnabledColor : _iconDisabledColor;
            _actionName.text = data.ActionName;
            // ForceMeshUpdate regenerates the text geometry right away, so the new label is in
            // place before the scroller is reset at the end of Setup.
            _actionName.ForceMeshUpdate();
            _actionName.color = data.IsEnabled ? _textEnabledColor : _textDisabledColor;
            _premiumFeatureIndicator.gameObject.SetActive(data.ShowIndicator);
            _button.interactable = _data.IsEnabled;
            Scroller.ResetTextPosition();
        }
    }
}
