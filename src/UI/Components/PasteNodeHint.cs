/*
 * Animated hint that shows after data is cut or copied and hides after a paste, with its text
 * taken from the localization manager. Dependencies are resolved once in Awake, and buffer events
 * are subscribed only while enabled.
 */
using System;
using Scripts.Localization;
using Scripts.Utils;
using Scripts.Utils.Buffer;
using TMPro;
using UnityEngine;

namespace Scripts.UI.Components
{
	[RequireComponent(typeof(Animator))]
	public class PasteNodeHint : CachedBehaviour, IService
	{
		[SerializeField] private TextMeshProUGUI _hint;
		[SerializeField] private string _hintTextKey;

		private DataBuffer _dataBuffer;
		private LocalizationManager _localizationManager;

		private void Awake()
		{
			_dataBuffer = ServiceLocator.Resolve<DataBuffer>();
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
		}

		private void OnEnable()
		{
			// Text object is hidden when the key has no translation.
			_hint.gameObject.SetActive(_localizationManager.HasTranslation(_hintTextKey));
			_hint.text = _localizationManager[_hintTextKey];

			if (_dataBuffer != null)
			{
				_dataBuffer.OnCutDataEvent += OnShowHint;
				_dataBuffer.OnCopyDataEvent += OnShowHint;
				_dataBuffer.OnPasteEvent += OnHideHint;
			}

			// Rebind returns the animator to its default state on each enable.
			CachedAnimator.Rebind();
		}

		private void OnDisable()
		{
			if (_dataBuffer != null)
			{
				_dataBuffer.OnCutDataEvent -= OnShowHint;
				_dataBuffer.OnCopyDataEvent -= OnShowHint;
				_dataBuffer.OnPasteEvent -= OnHideHint;
			}
		}

		private void OnHideHint()
		{
			// Resetting the opposite trigger keeps a pending Show from firing after this Hide.
			CachedAnimator.ResetTrigger("Show");
			CachedAnimator.SetTrigger("Hide");
		}

		private void OnShowHint()
		{
			CachedAnimator.ResetTrigger("Hide");
			CachedAnimator.SetTrigger("Show");
		}

		public Type ServiceType => GetType();
	}
}
