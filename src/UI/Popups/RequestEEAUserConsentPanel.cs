
/*
 * Layout panel for the EEA consent popup. On Activate it pairs each of the view's seven rect
 * transforms (title, description, accept, decline, purchase, learn more and background) with this
 * panel's rect of the same role through Reparent.
 */
namespace Scripts.UI.Popups
{
    public class RequestEEAUserConsentPanel : PopupPanel<RequestEEAUserConsentPopupView>
    {
        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform _titleRectTransform;

        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform _descriptionRectTransform;

        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform _acceptButtonRectTransform;

        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform _declineButtonRectTransform;

        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform _purchaseButtonRectTransform;

        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform _learnMoreButtonRectTransform;
        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform _backgroundRectTransform;

        /// <summary>
        /// Each call passes the view's element first and this panel's matching rect second, one
        /// call per serialized field.
        /// </summary>
        public override void Activate(RequestEEAUserConsentPopupView view)
        {
            Reparent(view.TitleRectTransform, _titleRectTransform);
            Reparent(view.DescriptionRectTransform, _descriptionRectTransform);
            Reparent(view.AcceptButtonRectTransform, _acceptButtonRectTransform);
            Reparent(view.DeclineButtonRectTransform, _declineButtonRectTransform);
            Reparent(view.PurchaseButtonRectTransform, _purchaseButtonRectTransform);
            Reparent(view.LearnMoreButtonRectTransform, _learnMoreButtonRectTransform);
            Reparent(view.BackgroundRectTransform, _backgroundRectTransform);
        }
    }
}
