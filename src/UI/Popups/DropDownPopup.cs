/*
 * Drop-down popup controller that passes on its name, button settings and world position from the
 * IDropDownPopupData given at construction. The virtual properties let a subclass supply them
 * another way, and Close acts only when a view is assigned.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
	public class DropDownPopup : IDropDownPopupController
	{
		private readonly IDropDownPopupData _data;

		public DropDownPopup(IDropDownPopupData data)
		{
			_data = data;
		}

		#region Properties

		public virtual string PopupName
		{
			get
			{
				return _data.DropDownPopupName;
			}
		}

		public void Terminate()
		{

		}

		public Popups PopupType
		{
			get { return Popups.DropDownPopup; }
		}

		public PopupView View { get; set; }

		public virtual IButtonSettings[] ButtonsData
		{
			get { return _data.ButtonsData; }
		}

		public virtual Vector3 PopupWorldPosition
		{
			get { return _data.PopupWorldPosition; }
		}

		#endregion

		public void Close()
		{
			if (View != null)
			{
				View.Close();
			}
		}
	}
}
