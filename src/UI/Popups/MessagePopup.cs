/*
 * Holds the text for a plain message popup and hands it to the view. The View setter keeps only a
 * MessagePopupView, and Terminate has nothing to release.
 */
namespace Scripts.UI.Popups
{
	public class MessagePopup : IMessagePopupController
	{
		private MessagePopupView view = null;

		public MessagePopup(string messageText)
		{
			MessageText = messageText;
		}

		public string PopupName
		{
			get { return "Message Popup"; }
		}

		public void Terminate()
		{

		}

		public Popups PopupType
		{
			get { return Popups.MessagePopup; }
		}

		public PopupView View
		{
			get
			{
				return view;
			}

			set
			{
				view = value as MessagePopupView;
			}
		}

		public string MessageText { get; private set; }
	}
}
