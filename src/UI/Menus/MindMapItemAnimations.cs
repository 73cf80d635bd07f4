/*
 * Drives a row's options panel through Animator triggers. The show and hide buttons and the two
 * swipe triggers map onto two trigger names set in the inspector, and the swipe direction is
 * ignored.
 */
using Scripts.UI.Components;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
	[RequireComponent(typeof(Animator))]
	public class MindMapItemAnimations : CachedBehaviour
	{
		[SerializeField] private Button _showOptionsButton;
		[SerializeField] private Button _hideOptionsButton;
		[SerializeField] private SwipeTrigger _showOptionsSwipeTrigger;
		[SerializeField] private SwipeTrigger _hideOptionsSwipeTrigger;

		[SerializeField] private string _showOptionsTrigger = "ShowOptions";
		[SerializeField] private string _hideOptionsTrigger = "HideOptions";

		protected void Awake()
		{
			_showOptionsButton.onClick.AddListener(OnShowOptionsClicked);
			_hideOptionsButton.onClick.AddListener(OnHideOptionsClicked);
			_showOptionsSwipeTrigger.OnSwipeAction += OnShowOptionsSwipe;
			_hideOptionsSwipeTrigger.OnSwipeAction += OnHideOptionsSwipe;
		}

		protected void OnDestroy()
		{
			if (_showOptionsButton != null)
			{
				_showOptionsButton.onClick.RemoveAllListeners();
			}

			if (_hideOptionsButton != null)
			{
				_hideOptionsButton.onClick.RemoveAllListeners();
			}
		}

		protected void OnEnable()
		{
			// Rebind resets the animator to its default state on every enable, so a reused pooled
			// row does not keep the options state it had before it was disabled.
			CachedAnimator.Rebind();
		}

		public void HideOptions()
		{
			CachedAnimator.SetTrigger(_hideOptionsTrigger);
		}

		public void ShowOptions()
		{
			CachedAnimator.SetTrigger(_showOptionsTrigger);
		}

		private void OnShowOptionsClicked()
		{
			ShowOptions();
		}

		private void OnHideOptionsClicked()
		{
			HideOptions();
		}

		private void OnShowOptionsSwipe(SwipeDirection swipeDirection)
		{
			ShowOptions();
		}

		private void OnHideOptionsSwipe(SwipeDirection swipeDirection)
		{
			HideOptions();
		}
	}
}
