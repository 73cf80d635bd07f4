/*
 * Tracks whether personal data may be used. Consent is persisted in PlayerPrefs and read back at
 * construction. EEA status comes from a platform provider: the constructor polls it every frame
 * through UniRx until the provider reports initialized, then copies IsUserInEea once and raises
 * OnInitializedEvent. Init must be called for the provider to initialize.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Scripts.Native
{
	public class UserConsentManager
	{
		private static readonly string EeaUserConsentPlayerPrefsKey = "_eea_user_consent";
		
		private readonly UserConsentProviderBase _consentProvider;

		public readonly UnityEvent OnInitializedEvent = new UnityEvent();
		public readonly UnityEvent OnUserConsentGrantedEvent = new UnityEvent();

		public bool IsUserInEea { get; private set; }
		public bool IsInitialized { get; private set; }
		public bool IsConsentGranted { get; private set; }


		public bool CanObtainPersonalData
		{
			// Granted consent is always enough. Without it, access is allowed only after
			// initialization and only outside the EEA. For example, not granted, initialized and
			// not in the EEA gives true, while not granted before initialization gives false.
			get { return IsConsentGranted || (IsInitialized && !IsUserInEea); }
		}

		public UserConsentManager()
		{
			// A missing key reads as -1, and only a stored 1 counts as granted.
			IsConsentGranted = PlayerPrefs.GetInt (EeaUserConsentPlayerPrefsKey, -1) == 1;

			_consentProvider = CreateUserConsentProvider ();

			// Take(1) ends the per-frame polling after the first frame in which the provider is
			// initialized.
			Observable.EveryUpdate ()
				.Where (x => _consentProvider.IsInitialized)
				.Take (1)
				.Subscribe (_ =>
				{
					IsUserInEea = _consentProvider.IsUserInEea;
					IsInitialized = true;
					OnInitializedEvent.Invoke ();
				});
		}

		private UserConsentProviderBase CreateUserConsentProvider()
		{
			return new AndroidUserConsentProvider ();
		}
		
		public void Init(string publishedId)
		{
			_consentProvider.Init (publishedId);
		}

		public void SetConsentGranted()
		{
			PlayerPrefs.SetInt (EeaUserConsentPlayerPrefsKey, 1);
            PlayerPrefs.Save();
			IsConsentGranted = true;
			OnUserConsentGrantedEvent.Invoke ();
		}

		public void SetConsentRevoked()
		{
			// Deletes the key instead of storing 0, so the next construction reads the -1 default
			// and treats consent as not granted.
			PlayerPrefs.DeleteKey (EeaUserConsentPlayerPrefsKey);
            PlayerPrefs.Save();
			IsConsentGranted = false;
		}

		public void RedirectUserToDataUsageExplanationPage()
		{
			Application.OpenURL ("https://policies.google.com/technologies/partner-sites");
		}
	}
}
