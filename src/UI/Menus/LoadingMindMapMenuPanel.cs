/*
 * Layout container for the loading screen. Activate moves each of the view's six rect transforms
 * under the matching placeholder of this panel, so the same view elements can be arranged
 * differently per panel.
 */
using UnityEngine;

namespace Scripts.UI.Menus
{
	public class LoadingMindMapMenuPanel : MenuPanel<LoadingMindMapMenuView>
	{
		[SerializeField] private RectTransform _logoRectTransform;
		[SerializeField] private RectTransform _logoTextRectTransform;
		[SerializeField] private RectTransform _logoText2RectTransform;
		[SerializeField] private RectTransform _hintRectTransform;
		[SerializeField] private RectTransform _progressBarRectTransform;
		[SerializeField] private RectTransform _progressBarTextRectTransform;

		public override void Activate(LoadingMindMapMenuView menuView)
		{
			Reparent(menuView.LogoRectTransform, _logoRectTransform);
			Reparent(menuView.LogoTextRectTransform, _logoTextRectTransform);
			Reparent(menuView.LogoText2RectTransform, _logoText2RectTransform);
			Reparent(menuView.HintRectTransform, _hintRectTransform);
			Reparent(menuView.ProgressBarRectTransform, _progressBarRectTransform);
			Reparent(menuView.ProgressBarTextRectTransform, _progressBarTextRectTransform);
		}

		/// <summary>
		/// Zeroing both offsets puts the child's edges exactly on its anchors, so stretched anchors
		/// make it fill the placeholder. Resetting localRotation removes any rotation the child
		/// kept from its old parent.
		/// </summary>
		private void Reparent(RectTransform child, RectTransform parent)
		{
			child.SetParent(parent);
			child.offsetMax = Vector2.zero;
			child.offsetMin = Vector2.zero;
			child.localRotation = Quaternion.identity;
		}
	}
}
