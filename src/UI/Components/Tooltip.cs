/*
 * Shows one of a serialized list of localization keys, translated, on the attached TextMeshPro
 * text; callers pick the entry by index.
 */
using Scripts.Localization;
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.UI.Components
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class Tooltip : MonoBehaviour
    {
        public int TooltipsCount => _tooltips.Length;

        [SerializeField]
        private string[] _tooltips = default;


        private TextMeshProUGUI _text;
        private LocalizationManager _localizationManager;


        protected void Awake()
        {
            _text = GetComponent<TextMeshProUGUI>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
        }

        public void ShowTooltip(int index)
        {
            // Out-of-range indices, including any index when the list is empty, only log an error
            // and leave the current text unchanged.
            if (index >= 0 && index < TooltipsCount)
            {
                _text.text = _localizationManager[_tooltips[index]]; 
            }
            else
            {
                Log.Error($"Can't show tooltip with index {index}");
            }

        }
    }
}
