/*
 * Controller for a plain message popup: the title and message are fixed at construction and read
 * by the view, and Terminate has nothing to release.
 */
namespace Scripts.UI.Popups
{
	public class DescriptionPopup : IDescriptionPopupController
	{
		public DescriptionPopup(string titleText, string messageText)
		{
			TitleText = titleText;
			MessageText = messageText;
		}
		
		#region Properties

		public string PopupName
		{
			get { return "Description Popup"; }
		}

		public void Terminate()
		{
		}

		public Popups PopupType
		{
			get { return Popups.DescriptionPopup; }
		}

		public PopupView View { get; set; }

		public string MessageText { get; private set; }

		public string TitleText { get; private set; }

		#endregion
	}
}
