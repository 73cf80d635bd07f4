/*
 * Drives the input-with-hint popup for entering a promo code. It resolves its managers from the
 * service locator, looks up the expected PromoCode by id, and supplies localized title,
 * placeholder and hint texts with voice input hidden. Confirming activates the code with the typed
 * text and closes the view. The constructor subscribes to the manager's outside-app activation
 * event, and Terminate, OnBeforeViewClose and the handler itself each unsubscribe, so the popup
 * closes itself when the same code is activated elsewhere.
 */
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
	public class InputPromoCodePopup : IInputPopupWithHintController
	{
		private readonly string _promoCodeId;
		private readonly LocalizationManager _localizationManager;
		private readonly PromoCodeManager _promoCodeManager;
		private readonly PromoCode _promoCode;
		private readonly PopupsManager _popupsManager;

		public InputPromoCodePopup(string promoCodeId)
		{
			_popupsManager = ServiceLocator.Resolve<PopupsManager>();
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
			_promoCodeManager = ServiceLocator.Resolve<PromoCodeManager>();
			_promoCodeId = promoCodeId;
			_promoCode = _promoCodeManager.GetPromoCode(promoCodeId);
			// While subscribed, the manager's event holds a reference to this instance until one
			// of the unsubscribe paths runs.
			_promoCodeManager.OnPromoCodeActivatedFromOutsideAppEvent += OnPromoCodeActivatedOutsideTheApp;
		}

		public Popups PopupType
		{
			get { return Popups.InputWithHint; }
		}

		public PopupView View { get; set; }

		public string PopupName
		{
			get { return "Enter Promo Code"; }
		}

		public void Terminate()
		{
			// Removing a handler that is no longer attached does nothing, so these unsubscribes
			// are harmless in any order or repetition.
			if (!ReferenceEquals(_promoCodeManager, null))
			{
				_promoCodeManager.OnPromoCodeActivatedFromOutsideAppEvent -= OnPromoCodeActivatedOutsideTheApp;
			}
		}

		public string TitleText
		{
			get { return _localizationManager["enter_code"]; }
		}

		public string DefaultText
		{
			get { return string.Empty; }
		}

		public string InputPlaceholder
		{
			get { return _localizationManager["code"]; }
		}

		public string VoiceInputPrompt
		{
			get { return string.Empty; }
		}

		public string VoiceInputNotSupportedPrompt
		{
			get { return string.Empty; }
		}

		public bool ShouldShowVoiceInput
		{
			get { return false; }
		}

		public bool IsValidInput(string value)
		{
			// Example: with code "ABC", the input " ABC " passes after trimming, while "abc" or an
			// empty string fails, because the comparison is case-sensitive.
			return !string.IsNullOrEmpty(value) && _promoCode.Code == value.Trim();
		}

		public void OnConfirmedInput(string input)
		{
			// The raw input is passed on untrimmed; validity was already checked through
			// IsValidInput.
			_promoCodeManager.ActivatePromoCode(_promoCodeId, input);
			View.Close();
		}

		public string HintText
		{
			get { return _localizationManager["enter_promo_code_hint"]; }
		}

		public void OnHintClicked()
		{
			_promoCodeManager.OpenRequestPromoCodeUrl(_promoCodeId);
		}

		public void OnBeforeViewClose()
		{
			if (!ReferenceEquals(_promoCodeManager, null))
			{
				_promoCodeManager.OnPromoCodeActivatedFromOutsideAppEvent -= OnPromoCodeActivatedOutsideTheApp;
			}
		}

		private void OnPromoCodeActivatedOutsideTheApp(PromoCode activatedPromoCode)
		{
			// Matching is by Id, so the activation of a different promo code leaves this popup
			// open.
			if (_promoCode.Id == activatedPromoCode.Id)
			{
				_promoCodeManager.OnPromoCodeActivatedFromOutsideAppEvent -= OnPromoCodeActivatedOutsideTheApp;
				_popupsManager.RequestClose(this);
			}

		}
	}
}
