/*
 * Wraps a feature's icon image and name text, letting callers set the sprite and the name and
 * change each one's alpha separately so the two can fade independently.
 */
using Scripts.UI.Components;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class PremiumPackFeatureItem : CachedBehaviour
    {
        // Feature icon
        [SerializeField]
        private Image _icon;

        // Feature name
        [SerializeField]
        private TextMeshProUGUI _name;

        [SerializeField]
        public TextMeshProUGUIMeshScroller NameScroller;

        public string Name
        {
            get { return _name.text; }
            set { _name.text = value; }
        }

        public float NameAlhpa
        {
            get { return _name.alpha; }
            set { _name.alpha = value; }
        }
        
        public float IconAlpha
        {
            get { return _icon.color.a; }
            set
            {
                // Color is a struct, so the alpha is changed on a copy that is then assigned back
                // to the image.
                var color = _icon.color;
                color.a = value;
                _icon.color = color;
            }
        }

        public Sprite Icon
        {
            get { return _icon.sprite; }
            set { _icon.sprite = value; }
        }
    }
}
