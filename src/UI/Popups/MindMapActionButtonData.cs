using UnityEngine;
using UnityEngine.Events;

namespace Scripts.UI.Popups
{
	/// <summary>
	/// Button configuration for radial button in mind map popup 
	/// </summary>
	public class MindMapActionButtonData
	{
		/// <summary>
		/// Sorting identifier for ordering buttons in popup 
		/// </summary>
		public int SortingId;
		/// <summary>
		/// Icons to use for button 
		/// </summary>
		public Sprite Icon;
		/// <summary>
		/// Callback called when button is clicked 
		/// </summary>
		public UnityAction OnClicked;
		/// <summary>
		/// Name of the action. Used with voice input. 
		/// </summary>
		public string ActionName;
		/// <summary>
		/// Whether to show premium indicator on button 
		/// </summary>
		public bool ShowIndicator;
		/// <summary>
		/// Default with an argumentless constructor
		/// </summary>
		public MindMapActionButtonData()
		{
		}

		/// <summary>
		/// Paramaterized constructor for quick initialization 
		/// </summary>
		/// <param name="icon"></param>
		/// <param name="onClicked"></param>
		/// <param name="isEnabled"></param>
		public MindMapActionButtonData(Sprite icon, UnityAction onClicked, bool isEnabled = true)
		{
			// SortingId, ActionName and ShowIndicator are left at defaults here and are set by
			// object initializers at the call site.
			Icon = icon;
			OnClicked = onClicked;
			// The optional flag lets callers grey out actions that are currently unavailable, such
			// as undo with nothing to undo.
			IsEnabled = isEnabled;
		}
		/// <summary>
		/// Should the button be enabled in radial button view
		/// </summary>
		public bool IsEnabled = true;
	}
}
