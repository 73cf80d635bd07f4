using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
	/// <summary>
    /// Places global (spawned as ghost from another scene) clear button 
    /// to some specific transform.
	/// </summary>
	public class ClearFilteredOutNodesButtonPlaceholder : CachedBehaviour
	{
        protected void OnEnable()
	    {
	        // The button is a shared service; it is moved under whichever placeholder is enabled
	        // most recently.
	        var menu = ServiceLocator.Resolve<ClearFilteredOutNodesButton>();
	        if (menu == null)
	        {
	            Log.Error($"ClearFilteredOutNodesButton failed on {gameObject.name}");
	            return;
	        }
	        // Keeps the button's existing local transform values, unlike the error message
	        // placeholder, which resets them.
	        menu.CachedTransform.SetParent(CachedTransform, false);
            menu.gameObject.SetActive(true);
	    }
    }
}
