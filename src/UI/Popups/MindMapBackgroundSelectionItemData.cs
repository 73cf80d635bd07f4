using Scripts.UI.Components;

namespace Scripts.UI.Popups
{
	/// <summary>
	/// Wrapper for passing all of the data regarding a MindMapBackgroundSelectionItem, needed for Mind Map Mapping 3D popup
	/// </summary>
	public class MindMapBackgroundSelectionItemData
	{
		/// <summary>
		/// Text of the popup, background selection
		/// </summary>
		public string SelectionText;
		/// <summary>
		/// Data related to the background selection buttons, like callbacks, colors, etc
		/// </summary>
		public SelectBackgroundButtonData[] ButtonsData;
		/// <summary>
		/// Sorting ID for when the item should be displayed in the radial buttons menu of the popup
		/// </summary>
		public int SortingId;
		/// <summary>
		/// Should the white premium item be enabled or disabled
		/// </summary>
		public bool ShouldShowPremiumIndicator;
		/// <summary>
		/// Data regarding the create custom background button
		/// </summary>
		public SelectItemButtonData CustomBackgroundButtonData;
	}
}
