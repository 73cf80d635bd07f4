/*
 * Orientation panel for the link-nodes menu; Activate leaves the view's layout unchanged.
 */
using UnityEngine;

namespace Scripts.UI.Menus
{
	public class LinkNodesMenuPanel : MenuPanel<LinkNodesMenuView>
    {
		public override void Activate( LinkNodesMenuView menuView )
        {
            
        }

    }
}
