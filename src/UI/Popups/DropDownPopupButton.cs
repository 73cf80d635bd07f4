/*
 * Drives one button of a drop-down popup. Awake wires the click and notes whether a text label is
 * assigned, and Init stores the settings and applies them through Refresh. A click runs the
 * settings' ClickAction when both the settings and the action exist.
 */
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    [RequireComponent(typeof(Button))]
    public class DropDownPopupButton : CachedBehaviour
    {
        [SerializeField] TextMeshProUGUI _text;
        [SerializeField] LayoutElement _layoutElement;
        
        public bool CanShowText { get; private set; }
        /// <summary>
        /// Reads the label's measured text width but writes the layout element's width, so a caller
        /// can measure every button first and then give them all one width.
        /// </summary>
        public float PreferredWidth
        {
            get => _text.preferredWidth;
            set => _layoutElement.preferredWidth = value;
        }

        Button _button;
        IButtonSettings _settings;


        protected void Awake()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnClicked);

            CanShowText = _text != null;
        }

        protected void OnDestroy()
        {
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();
            }
        }

        public void Init(IButtonSettings settings)
        {
            _settings = settings;
            Refresh();
        }

        public void Refresh()
        {
            if (CanShowText)
            {
                _text.text = _settings.Text;
                // Rebuilds the text mesh now so PreferredWidth reflects the new text immediately.
                _text.ForceMeshUpdate();
            }

            _button.interactable = _settings.IsInteractable;
        }

        void OnClicked()
        {
            _settings?.ClickAction?.Invoke();
        }
    }
}
