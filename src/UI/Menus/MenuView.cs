/*
 * Base for menu views. MenusManager keeps one per Menus value and binds it to a controller before
 * Open. Open activates and initializes the view. Close notifies the controller, deactivates the
 * view, unbinds it and raises OnMenuClosed. Hide and Terminate deactivate and unbind without
 * raising the event.
 */
using System;
using System.Collections.Generic;
using Scripts.UI.Components;
using Scripts.Localization;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
	public abstract class MenuView : CachedBehaviour
	{
		[SerializeField] public List<TextItem> StaticTextItems;

		/// <summary>
		/// MenusManager sets this flag on a language change, and the next Open clears it after
		/// relocalizing, so each view relocalizes its static texts once per change.
		/// </summary>
		[HideInInspector] public bool ShouldUpdateLanguage = true;

		public event Action<IMenuController> OnMenuClosed;
		public event Action<IMenuController> OnMenuOpenned;

		public virtual IMenuController Controller { get; set; }

		public abstract Menus MenuType { get; }

		public virtual void Hide()
		{
			Clear();
			gameObject.SetActive(false);
		}

		public virtual void Open()
		{
			gameObject.SetActive(true);
			Initialize();
			if (ShouldUpdateLanguage)
			{
				UpdateLanguage();
				ShouldUpdateLanguage = false; 
			}
			OnMenuOpenned?.Invoke(Controller);
		}

		public virtual void Close()
		{
			// Called first, while the view is still active and bound, so the controller can still
			// write to it.
			Controller.OnViewClosed();
			gameObject.SetActive(false);

			// Captured before Clear nulls Controller, so OnMenuClosed still receives the closing
			// controller.
			var controller = Controller;
			Clear();

			OnMenuClosed?.Invoke(controller);
		}

		public virtual void Terminate()
		{
			gameObject.SetActive(false);
			Clear();
		}

		public virtual void Clear()
		{
			Controller = null;
		}
		
		public virtual void UpdateLanguage()
		{
			var localizationManager = ServiceLocator.Resolve<LocalizationManager>();
			foreach (var textItem in StaticTextItems)
			{
				textItem.UpdateText(localizationManager);
			}
		}

		public virtual void OnResolutionChanged(Vector2 newResolution)
		{
			
		}


		public virtual void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
		{
			
		}

		public abstract void Initialize();
	}
}
