/*
 * Shows the open mind map's name in the attached text component, refreshed each time the object is
 * enabled; with no map open, the text keeps whatever it showed before.
 */
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.MindMap
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class MindMapNameText : MonoBehaviour
	{
		private TextMeshProUGUI _text;
		private MindMapManager _mindMapManager;

		protected void Awake()
		{
			_text = GetComponent<TextMeshProUGUI>();
			_mindMapManager = ServiceLocator.Resolve<MindMapManager>();
		}

		protected void OnEnable()
		{
			if (_mindMapManager.OpenedMapData != null)
			{
				_text.text = _mindMapManager.OpenedMapData.map.Name;
			}
		}
	}
}
