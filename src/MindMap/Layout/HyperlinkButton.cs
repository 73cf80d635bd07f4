/*
 * Wraps a Unity Button so that a click raises OnClickedEvent with this component as the argument,
 * letting one listener serve several buttons and tell them apart, for example by Index. Awake
 * hooks the Button's onClick and OnDestroy unhooks it. Setting Favicon switches which of the two
 * images is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.MindMap.Layout
{

    [RequireComponent(typeof(Button))]
    public class HyperlinkButton : MonoBehaviour
    {
        [SerializeField]
        private Image _iconImage;
        [SerializeField]
        private RawImage _faviconImage;

        private Button _button;

        public int Index;

        public event Action<HyperlinkButton> OnClickedEvent;

        public Texture2D Favicon
        {
            set
            {
                // A null texture hides the favicon image and shows the icon image; a non-null
                // texture does the reverse.
                _faviconImage.gameObject.SetActive(value !=null);
                _iconImage.gameObject.SetActive(value == null);
                _faviconImage.texture = value;
            }
        }

        public Sprite Icon
        {
            get
            {
                return _iconImage.sprite;
            }
            set
            {
                _iconImage.sprite = value;
            }
        }

        protected void Awake()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnClicked);
        }

        protected void OnDestroy()
        {
            if (_button != null)
            {
                // RemoveAllListeners clears every onClick listener on this Button, not only the
                // one added in Awake.
                _button.onClick.RemoveAllListeners();
            }
        }

        private void OnClicked()
        {
            if (OnClickedEvent != null)
            {
                OnClickedEvent(this);
            }
        }
    }
}
