/*
 * View for the rate-app popups: its yes button and optional no button forward to an
 * IRateAppPopupController, and closing always notifies that controller first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Scripts.UI.Popups
{
    public class RateAppPopupView : PopupView
    {
        [SerializeField]
        private Button _yesButton;   

        [SerializeField]
        private Button _noButton;

        /// <summary>
        /// Set per prefab, so one view class serves each rate-app popup variant.
        /// </summary>
        [SerializeField]
        private Popups _popupType; 

        private IRateAppPopupController _controller;

        public override Popups PopupType
        {
            get { return _popupType; }
        }
        
        public override IPopupController Controller
        {
            get {return _controller;}
            set{ _controller = value as IRateAppPopupController; }
        }

        public override void Initialize()
        {

        }

        public override void Close()
        {
            // Reporting before base.Close lets the controller decide whether the close counts as a
            // dismiss.
            _controller.OnViewClosed();
            base.Close();
        }

        protected void Awake()
        {
            _yesButton.onClick.AddListener(OnYesClicked);
            // The no button may be left unassigned, in which case the view offers only yes.
            if (_noButton != null)
            {
                _noButton.onClick.AddListener(OnNoClicked);
            }

        }

        protected void OnDestroy()
        {
            if(_yesButton != null)
            {
                _yesButton.onClick.RemoveAllListeners();
            }

            if (_noButton != null)
            {
                _noButton.onClick.RemoveAllListeners();
            }
        }

        private void OnNoClicked()
        {
            _controller.OnCancelRateApp();
        }

        private void OnYesClicked()
        {
            _controller.OnRateApp();
        }
    }
}
