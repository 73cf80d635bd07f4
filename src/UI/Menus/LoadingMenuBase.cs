/*
 * Base controller for loading menus. Its constructor subscribes to a LoadingProgressInfo's
 * progress event. Each update pushes the value and the current stage description into the attached
 * view, then calls ProcessNewProgressValue so a subclass can react. The subscription is removed in
 * both OnViewClosed and Terminate.
 */
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Utils;

namespace Scripts.UI.Menus
{
	public abstract class LoadingMenuBase : ILoadingMindMapMenuController
	{
		public abstract Menus MenuType { get; }

		public abstract string MenuName { get; }

		protected LoadingMindMapMenuView MenuView;

		protected LoadingProgressInfo LoadingProgressInfo;

		protected LocalizationManager LocalizationManager;

		protected abstract string HintText { get; }

		protected LoadingMenuBase(LoadingProgressInfo loadingProgressInfo)
		{
			LocalizationManager = ServiceLocator.Resolve<LocalizationManager>();

			LoadingProgressInfo = loadingProgressInfo;
			LoadingProgressInfo.OnProgressUpdated += OnProgressUpdated;
		}

		public MenuView View
		{
			get => MenuView;
			// A view of any other type is stored as null, because `as` yields null on a failed
			// cast.
			set => MenuView = value as LoadingMindMapMenuView;
		}

		public virtual void OnViewClosed()
		{
			LoadingProgressInfo.OnProgressUpdated -= OnProgressUpdated;
		}

		public virtual void Terminate()
		{
			LoadingProgressInfo.OnProgressUpdated -= OnProgressUpdated;
		}

		public void OnViewInitialized()
		{
			MenuView.ProgressBarText = LoadingProgressInfo.CurrentLoadingStageDescription;
			MenuView.HintText = HintText;
		}

		protected void OnProgressUpdated(float newProgress)
		{
			// Updates can arrive while no view is bound, for example before the manager assigns
			// one or after the view was hidden. Such updates are dropped entirely, and
			// ProcessNewProgressValue is not called for them either.
			if (MenuView == null)
			{
				return;
			}

			MenuView.Progress = newProgress;
			MenuView.ProgressBarText = LoadingProgressInfo.CurrentLoadingStageDescription;

			ProcessNewProgressValue();
		}

		protected abstract void ProcessNewProgressValue();
	}
}
