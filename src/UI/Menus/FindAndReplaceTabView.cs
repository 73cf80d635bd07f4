/*
 * Binds the find-and-replace tab's two text inputs and three buttons, and sends each button click
 * through a private handler to the matching controller method. Listeners are added in Awake and
 * removed in OnDestroy. Initialize clears both inputs, so each initialization starts with empty
 * search and replace text, which the controller reads back through SearchString and ReplaceString.
 */
using Scripts.CalsaTo.MobileInputKeyboard;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
	public class FindAndReplaceTabView : TabView<FindAndReplaceTabController>
	{
		[SerializeField]
		private InputFieldWithCustomKeyboard _findTextInput;
		[SerializeField]
		private InputFieldWithCustomKeyboard _replaceTextInput;		
		[SerializeField]
		private Button _findButton;
		[SerializeField]
		private Button _replaceButton;
		[SerializeField]
		private Button _replaceAllButton;

		public override void Initialize( ITabController controller )
		{
			base.Initialize( controller );
		
			// Cleared after base.Initialize, so text typed before a re-initialization does not
			// carry into the next search.
			_findTextInput.text = string.Empty;
			_replaceTextInput.text = string.Empty;
		}

		public string SearchString
		{
			get
			{
				return _findTextInput.text;
			}
		}

		public string ReplaceString
		{
			get
			{
				return _replaceTextInput.text;
			}
		}

		protected void Awake()
		{
			_findButton.onClick.AddListener( OnFind );
			_replaceButton.onClick.AddListener( OnReplace );
			_replaceAllButton.onClick.AddListener( OnReplaceAll );		   
		}	

		/// <summary>
		/// The null checks skip buttons that are unassigned or already destroyed when this
		/// component is torn down, since Unity's equality treats destroyed objects as null.
		/// </summary>
		protected void OnDestroy()
		{
			if( _findButton != null )
			{
				_findButton.onClick.RemoveAllListeners();
			}

			if( _replaceButton != null )
			{
				_replaceButton.onClick.RemoveAllListeners();
			}

			if( _replaceAllButton != null )
			{
				_replaceAllButton.onClick.RemoveAllListeners();
			}
		}

		private void OnFind()
		{
			Controller.OnFind(); 
		}

		private void OnReplaceAll()
		{
			Controller.OnReplaceAll();
		}

		private void OnReplace()
		{
			Controller.OnReplace();
		}
	}
}
