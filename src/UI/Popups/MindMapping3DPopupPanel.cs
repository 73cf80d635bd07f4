/*
 * After the base panel moves the button scroll area, this panel casts the view to
 * MindMapMM3DPopupView and also reparents its background selection panel into this panel's slot.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
	public class MindMapping3DPopupPanel : MindMapPopupPanel
	{
		[SerializeField] private RectTransform _backgroundSelectionPanelRectTransform;

		public override void Activate(MindMapPopupView view)
		{
			base.Activate(view);
			var _3dPopupView = view as MindMapMM3DPopupView;
			Reparent(_3dPopupView.BackgroundSelectionPanelRectTransform, _backgroundSelectionPanelRectTransform);
		}
	}
}
