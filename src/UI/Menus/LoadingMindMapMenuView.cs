/*
 * View for the mind map loading screen. It exposes write-only setters for the hint, the progress
 * label and the progress bar, and publishes the rect transforms that LoadingMindMapMenuPanel
 * rearranges. Initialize asks the controller to fill the texts, then resets the bar.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
	public class LoadingMindMapMenuView : OrientationAdjustingMenuView<LoadingMindMapMenuView, LoadingMindMapMenuPanel>
	{
		[SerializeField] private TextMeshProUGUI _hint;
		[SerializeField] private TextMeshProUGUI _progressBarText;
		[SerializeField] private Slider _progressBar;
		[SerializeField] private float _progressAnimationTime;

		[Header("Orientation rects")]
		public RectTransform LogoRectTransform;
		public RectTransform LogoTextRectTransform;
		public RectTransform LogoText2RectTransform;
		public RectTransform HintRectTransform;
		public RectTransform ProgressBarRectTransform;
		public RectTransform ProgressBarTextRectTransform;

		private ILoadingMindMapMenuController _controller;
		private Coroutine _progressAnimation;

		/// <summary>
		/// A controller that is not an ILoadingMindMapMenuController is stored as null.
		/// </summary>
		public override IMenuController Controller { get => _controller; set => _controller = value as ILoadingMindMapMenuController; }

		public override Menus MenuType => Menus.LoadingMindMap;

		public override void Initialize()
		{
			base.Initialize();
			// The controller writes the stage description and hint first. After that the bar is
			// reset to zero and any running progress coroutine is stopped, so a reopened view
			// starts empty.
			_controller.OnViewInitialized();
			
			_progressBar.value = 0;
			if (_progressAnimation != null)
			{
				StopCoroutine(_progressAnimation);
				_progressAnimation = null;
			}
		}

		public string HintText {set => _hint.text = value; }
		
		public string ProgressBarText {set => _progressBarText.text = value; }

		public float Progress
		{
			// Out-of-range values are clamped, so 1.2 shows a full bar and -0.1 an empty one.
			set => _progressBar.value = Mathf.Clamp01(value);
		}
	}
}
