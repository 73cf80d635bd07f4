/*
 * Shows a "Development build" label with Application.version only in the Unity editor. In any
 * player build the object deactivates itself in Awake.
 */
using TMPro;
using UnityEngine;

namespace Scripts.UI.Components
{
    [RequireComponent(typeof(TextMeshProUGUI))]
	public class BuildVersionIndicator : MonoBehaviour
    {
		private void Awake()
        {
		    var active = Application.isEditor;
		    gameObject.SetActive(active);
            if (!active)
	        {
                return;
	        }
            
		    var textComponent = GetComponent<TextMeshProUGUI>();
            textComponent.text = $"Development build: {Application.version}";
		}
	}
}
