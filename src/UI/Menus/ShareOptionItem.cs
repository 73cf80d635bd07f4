/*
 * One row in the share menu. It shows the localized name and description of a share option and
 * raises OnShareAction with that option when its button is pressed.
 */
using System;
using Scripts.MindMap;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
    public class ShareOptionItem : CachedBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _title;
        
        [SerializeField]
        private TextMeshProUGUI _description;
        
        [SerializeField]
        private Button _shareButton;
        
        public event Action<MindMapShareSettings> OnShareAction;

        private MindMapShareSettings shareSettings;

        private Scripts.Localization.LocalizationManager _localizationManager;
        
        protected void Awake()
        {
            // Localization is resolved here, so Setup must run only after the item has woken.
            _localizationManager = ServiceLocator.Resolve<Scripts.Localization.LocalizationManager>();
        }

        protected void OnDestroy()
        {
            // Dropping all subscribers on destroy releases the references held by the item's
            // event.
            OnShareAction = null;
        }

        public void Setup(MindMapShareSettings shareSettings)
        {
            this.shareSettings = shareSettings;
            _title.text = _localizationManager[shareSettings.name];
            _description.text = _localizationManager[shareSettings.description];
            // Remove then add leaves a single button listener when a pooled item is set up again.
            _shareButton.onClick.RemoveListener(OnShare);
            _shareButton.onClick.AddListener(OnShare);
        }

        private void OnShare()
        {
            if (OnShareAction != null)
                OnShareAction(shareSettings);
        }
    }
}
