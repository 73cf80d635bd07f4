/*
 * Title bar service with two buttons. Each button opens a popup through the PopupsManager resolved
 * in Awake, building a new popup instance on every click and passing it to RequestShowPopup.
 * IsPopupButtonEnabled only shows or hides the mind map popup button and leaves the outline button
 * untouched.
 */
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    public class MindMapMenuTitle : CachedBehaviour, IService
    {
        [SerializeField] private Button _mindMapPopupButton;
        [SerializeField] private Button _openEditOutlinePopupButton;

        private PopupsManager _popupsManager;

        public System.Type ServiceType
        {
            get
            {
                return GetType();
            }
        }

        public bool IsPopupButtonEnabled
        {
            set => _mindMapPopupButton.gameObject.SetActive(value);
        }

        protected void Awake()
        {
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _mindMapPopupButton.onClick.AddListener(OnMindMapPopupClicked);
            _openEditOutlinePopupButton.onClick.AddListener(OnEditOutlinePopupButtonClicked);
        }

        private void OnEditOutlinePopupButtonClicked()
        {
            var popup = new OutlineEditPopup();
            _popupsManager.RequestShowPopup(popup);
        }

        protected void OnDestroy()
        {
            // Unity's overloaded null check covers the serialized button having been destroyed
            // before this component. Only this button's listeners are removed here.
            if (_mindMapPopupButton != null)
            {
                _mindMapPopupButton.onClick.RemoveAllListeners();
            }
        }

        private void OnMindMapPopupClicked()
        {
            var popup = new MindMapPopup();
            _popupsManager.RequestShowPopup(popup);
        }
    }
}
