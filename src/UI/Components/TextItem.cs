/*
 * Serializable pairing of a localization key with a TextMeshPro label; UpdateText writes the
 * looked-up string unless Ignore is set.
 */
using Scripts.Localization;
using TMPro;
using UnityEngine;

namespace Scripts.UI.Components
{
    [System.Serializable]
    public class TextItem
    {
        public string TextKey;
        public bool Ignore;
        public TextMeshProUGUI TextComponent;

        public void UpdateText(LocalizationManager localizationManager)
        {
            if (Ignore)
            {
                return;
            }

            TextComponent.text = localizationManager[TextKey];
        }
    }
}
