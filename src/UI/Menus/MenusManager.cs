/*
 * Stack-based menu navigation with one pooled view per menu type. CurrentMenu is the shown
 * controller, and _opennedMenus holds the controllers beneath it, oldest first. Showing a menu
 * hides the current view and pushes its controller. When the current controller closes, the last
 * one is popped and shown again with the same pooled view rebound. Screen, orientation and
 * language changes are forwarded to the current view, and the back button closes the current menu.
 */
using System.Collections.Generic;
using Scripts.Input;
using Scripts.Localization;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
	public class MenusManager : MonoBehaviour, IBackButtonInputHandler
	{
		[SerializeField] private MenuView[] _views;

		public IMenuController CurrentMenu { get; private set; }

		private readonly List<IMenuController> _opennedMenus = new List<IMenuController>();
		private readonly Dictionary<Menus, MenuView> _menusPool = new Dictionary<Menus, MenuView>();
		private InputManager _inputManager;
		private EventDispatcher _eventDispatcher;
		private ScreenManager _screenManager;
		private LocalizationManager _localizationManager;

		protected void Awake()
		{
			_screenManager = ServiceLocator.Resolve<ScreenManager>();
			_screenManager.OnOrientationChange += OnDeviceOrientationChanged;
			_screenManager.OnResolutionChange += OnScreenResolutionChanged;
			
			_inputManager = ServiceLocator.Resolve<InputManager>();
			_inputManager.SubscribeToBackButton(this);

			_eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();

			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
			_localizationManager.OnLanguageChangedEvent += OnLanguageChanged;

			foreach (var view in _views)
			{
				// Dictionary.Add throws if two entries in _views report the same MenuType.
				_menusPool.Add(view.MenuType, view);
				view.gameObject.SetActive(false);
				view.OnMenuClosed += OnMenuClosed;
			}
		}

		private void OnLanguageChanged()
		{
			foreach (var menu in _menusPool.Values)
			{
				menu.ShouldUpdateLanguage = true;
			}

			// Hidden views are only flagged and relocalize on their next Open. The visible view is
			// reinitialized and relocalized immediately.
			if (CurrentMenu != null && CurrentMenu.View != null)
			{
				CurrentMenu.View.Initialize();
				CurrentMenu.View.UpdateLanguage();
			}
		}

		protected void OnDestroy()
		{
			if (_inputManager != null)
			{
				_inputManager.UnsubscribeFromBackButton(this);
			}

			if (_screenManager != null)
			{
				_screenManager.OnResolutionChange -= OnScreenResolutionChanged;
				_screenManager.OnOrientationChange -= OnDeviceOrientationChanged;
			}

			if (_localizationManager != null)
			{
				_localizationManager.OnLanguageChangedEvent -= OnLanguageChanged;
			}
		}

		public void RequestShowMenu(IMenuController controller)
		{
			ShowMenu(controller);
			_eventDispatcher.DispatchMenuOpenned(controller.MenuName);
		}

		public void RequestClose(IMenuController controller)
		{
			// A controller that has a view closes through MenuView.Close, which calls OnViewClosed
			// and then raises OnMenuClosed. A controller hidden under another menu has no view, so
			// it is removed directly and OnViewClosed is not called.
			if (controller.View != null)
			{
				controller.View.Close();
			}
			else
			{
				OnMenuClosed(controller);
			}
		}

		public void TerminateAllMenus()
		{
			if (_opennedMenus.Count == 0)
			{
				return;
			}

			// Only the current controller has a view, because ShowMenu clears the View of every
			// controller it pushes.
			if (CurrentMenu.View != null)
			{
				CurrentMenu.View.Terminate();
			}

			CurrentMenu.Terminate();
			CurrentMenu = null;

			// The root entry is kept, and all other menus are terminated before the root is shown
			// alone. For example, with stack [A, B] and current C, both C and B are terminated,
			// and A is shown with an empty stack.
			var rootMenu = _opennedMenus[0];
			for (var i = 1; i < _opennedMenus.Count; i++)
			{
				_opennedMenus[i].Terminate();
			}

			_opennedMenus.Clear();
			ShowMenu(rootMenu);
		}

		private MenuView GetView(IMenuController controller)
		{
			// An unregistered menu type yields null, and ShowMenu then fails on that null view.
			_menusPool.TryGetValue(controller.MenuType, out var instance);
			return instance;
		}

		private void ShowMenu(IMenuController controller)
		{
			if (CurrentMenu != null)
			{
				// Hide is used instead of Close, so the pushed controller gets no OnViewClosed and
				// stays alive. Its View is cleared because the pooled view may be rebound to
				// another controller.
				CurrentMenu.View.Hide();
				CurrentMenu.View = null;
				_opennedMenus.Add(CurrentMenu);
			}

			var view = GetView(controller);
			view.Controller = controller;
			controller.View = view;

			view.Open();

			CurrentMenu = controller;
		}

		private void OnMenuClosed(IMenuController controller)
		{
			// Remove handles a controller anywhere in the stack. If it was the current one,
			// CurrentMenu is nulled before ShowMenu, so nothing is pushed back. For example,
			// current C over [A, B] closes, B is popped and shown, and [A] remains.
			controller.View = null;
			_opennedMenus.Remove(controller);

			if (CurrentMenu == controller)
			{
				CurrentMenu = null;

				if (_opennedMenus.Count > 0)
				{
					var lastOpennedMenu = _opennedMenus[_opennedMenus.Count - 1];
					_opennedMenus.RemoveAt(_opennedMenus.Count - 1);
					ShowMenu(lastOpennedMenu);
				}
			}
		}

		private void OnScreenResolutionChanged(Vector2 newResolution)
		{
			if (CurrentMenu != null)
			{
				CurrentMenu.View.OnResolutionChanged(newResolution);
			}
		}

		private void OnDeviceOrientationChanged(DeviceOrientation deviceOrientation)
		{
			if (CurrentMenu != null)
			{
				CurrentMenu.View.OnDeviceOrientationChanged(deviceOrientation);
			}
		}

		public int BackButtonHandlingPriority => 2;
		public bool HandleBackButtonClicked()
		{
			// At the root nothing is closed and false is returned.
			if (CurrentMenu == null || _opennedMenus.Count == 0)
			{
				return false;
			}

			CurrentMenu.View.Close();
			return true;
		}
	}
}
