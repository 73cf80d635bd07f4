/*
 * One selectable color swatch: Setup tints its image and keeps the node color data, and Clear
 * drops that data. A button click raises OnSelectedAction with the item itself, so a listener can
 * read its ColorData.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
	public class ColorItem : CachedBehaviour
	{
		public event Action<ColorItem> OnSelectedAction;

		#region Fields

		[SerializeField] private Button _selectButton;
		[SerializeField] private Image  _colorImage;

		#endregion

		public NodeColorData ColorData;

		protected void Awake()
		{
			_selectButton.onClick.AddListener(OnSelected);
		}

		protected void OnDestroy()
		{
			if (_selectButton != null)
			{
				_selectButton.onClick.RemoveAllListeners();
			}
		}

		public void Setup(NodeColorData colorData)
		{
			_colorImage.color = colorData.Color;

			ColorData = colorData;
		}

		public void Clear()
		{
			ColorData = null;
		}

		private void OnSelected()
		{
			if (OnSelectedAction != null)
			{
				OnSelectedAction(this);
			}
		}
	}
}
