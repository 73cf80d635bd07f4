/*
 * View for the send-report popups. It forwards the report button to its controller and notifies
 * the controller before closing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class SendReportPopupView : PopupView
    {
#pragma warning disable 0649
        [SerializeField]
        private Button _sendReport;
        /// <summary>
        /// Set per instance in the inspector, so this single class can back both variants;
        /// PopupType returns this value.
        /// </summary>
        [SerializeField]
        private Popups _popupType;

        private ISendReportPopupController _controller;
#pragma warning restore 0649
        public override IPopupController Controller
        {
            get { return _controller; }
            set { _controller = value as ISendReportPopupController; }
        }

        public override Popups PopupType
        {
            get { return _popupType; }
        }

        public override void Initialize()
        {
 
        }

        public override void Close()
        {
            // Runs before base.Close. The controller uses it to log a close unless the user
            // reported.
            _controller.OnViewClosed();
            base.Close();
        }

        protected void Awake()
        {
            _sendReport.onClick.AddListener(OnReportClicked);
        }

        private void OnReportClicked()
        {
            _controller.OnReport();
        }
    }
}
