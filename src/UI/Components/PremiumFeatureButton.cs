/*
 * Shows a feature's icon and premium marker and hands its data to the data's click action when
 * clicked; clicks before Init, or with no action, do nothing.
 */
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
	public class PremiumFeatureButton : CachedBehaviour
	{
		[SerializeField]
		private Button _button;

		[SerializeField]
		private Image _icon;

		[SerializeField]
		private GameObject _premiumIndicator;

		private PremiumFeatureButtonData _data;
		
		private void Awake()
		{
			_button.onClick.AddListener(OnClicked);
		}

		public void Init(PremiumFeatureButtonData data)
		{
			_data = data;
			_icon.sprite = data.Icon;
			_premiumIndicator.SetActive(data.ShouldShowPremiumIndicator);
		}

		private void OnClicked()
		{
			if (_data != null && _data.OnClickedAction != null)
			{
				_data.OnClickedAction(_data);
			}
		}
	}
}
