/*
 * Orientation-specific layout for the Find menu. Activate reparents each of the view's adjustable
 * rect transforms under this panel's matching placeholder and zeroes that transform's offsets, so
 * the element takes its size from the placeholder. The last step sets how many tag layout lines
 * the tag list may use in this layout.
 */
using UnityEngine;

namespace Scripts.UI.Menus
{
	public class FindMenuPanel : MenuPanel<FindMenuView>
    {
		[SerializeField]
		private RectTransform _findTextInputRect;
		[SerializeField]
		private RectTransform _replaceTextInputRect;		
		[SerializeField]
		private RectTransform _findButtonRect;
		[SerializeField]
		private RectTransform _replaceButtonRect;
		[SerializeField]
		private RectTransform _replaceAllButtonRect;
		[SerializeField]
        private RectTransform _closeButtonRect;
		[SerializeField]
		private RectTransform _titleRect;
		[SerializeField]
		private RectTransform _tagsScrollViewRect;
		[SerializeField]
		private RectTransform _filterButtonRect;
		[SerializeField]
		private RectTransform _tagsCloseButtonRect;
		/// <summary>
		/// Assigned to the view's MultipleHorizontalLayoutGroup.ActiveLayoutsCount each time this
		/// panel is activated.
		/// </summary>
		[SerializeField]
		private int _maxTagsLinesNumber;

		public override void Activate( FindMenuView menuView )
        {
			// SetParent with one argument keeps the element's world position. Zeroing offsetMax
			// and offsetMin afterward snaps the element's edges onto its anchors, which fills the
			// placeholder when the anchors span 0 to 1. Every element below follows the same three
			// steps.
			menuView.FindTextInputRect.SetParent( _findTextInputRect );
			menuView.FindTextInputRect.offsetMax = Vector2.zero;
			menuView.FindTextInputRect.offsetMin = Vector2.zero;
			
			menuView.ReplaceTextInputRect.SetParent(_replaceTextInputRect );
			menuView.ReplaceTextInputRect.offsetMax = Vector2.zero;
			menuView.ReplaceTextInputRect.offsetMin = Vector2.zero;
			
			menuView.FindButtonRect.SetParent( _findButtonRect );
			menuView.FindButtonRect.offsetMax = Vector2.zero;
			menuView.FindButtonRect.offsetMin = Vector2.zero;
			
			menuView.ReplaceButtonRect.SetParent( _replaceButtonRect );
			menuView.ReplaceButtonRect.offsetMax = Vector2.zero;
			menuView.ReplaceButtonRect.offsetMin = Vector2.zero;
			
			menuView.ReplaceAllButtonRect.SetParent( _replaceAllButtonRect );
			menuView.ReplaceAllButtonRect.offsetMax = Vector2.zero;
			menuView.ReplaceAllButtonRect.offsetMin = Vector2.zero;
			
            menuView.TitleRect.SetParent( _titleRect );
			menuView.TitleRect.offsetMax = Vector2.zero;
			menuView.TitleRect.offsetMin = Vector2.zero;
			
			menuView.TagsScrollViewRect.SetParent( _tagsScrollViewRect );
			menuView.TagsScrollViewRect.offsetMax = Vector2.zero;
			menuView.TagsScrollViewRect.offsetMin = Vector2.zero;
			
			menuView.FilterButtonRect.SetParent( _filterButtonRect );
			menuView.FilterButtonRect.offsetMax = Vector2.zero;
			menuView.FilterButtonRect.offsetMin = Vector2.zero;
			
			menuView.TagsCloseButtonRect.SetParent( _tagsCloseButtonRect	);
			menuView.TagsCloseButtonRect.offsetMax = Vector2.zero;
			menuView.TagsCloseButtonRect.offsetMin = Vector2.zero;
			
            menuView.CloseButtonRect.SetParent( _closeButtonRect );
			menuView.CloseButtonRect.offsetMax = Vector2.zero;
			menuView.CloseButtonRect.offsetMin = Vector2.zero;

			// Example: with _maxTagsLinesNumber set to 2 in the inspector, the tag layout group's
			// ActiveLayoutsCount becomes 2 while this panel is active.
			menuView.TagsHorizontalLayout.ActiveLayoutsCount = _maxTagsLinesNumber;
		}
	}
}
