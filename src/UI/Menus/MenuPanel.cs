/*
 * Base for layout containers that a menu view's elements are placed into with Activate. Show and
 * Hide only toggle the panel's GameObject.
 */
using UnityEngine;

namespace Scripts.UI.Menus
{
	public abstract class MenuPanel<TMenuView> : MonoBehaviour where TMenuView : MenuView
	{
		public abstract void Activate(TMenuView menuView);

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}

		public virtual void Show()
		{
			gameObject.SetActive(true);
		}
	}
}
