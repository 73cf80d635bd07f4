/*
 * Find menu view that hosts the find-and-replace and tag-filter tab views, switches between them
 * and plays the tab-switch animation. Tab button clicks go to the
 * IFindAndReplaceInNodeMenuController, which decides whether to call ShowFindAndReplaceTab or
 * ShowFilterByTagsTab back on this view. Initialize hands each tab view its tab controller taken
 * from the menu controller, so Controller must be set before Initialize runs. The public rect
 * transforms are the elements an orientation panel reparents.
 */
using Scripts.UI.Components;
using Scripts.UI.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
    public class FindMenuView : OrientationAdjustingMenuView<FindMenuView, FindMenuPanel>
    {
		[SerializeField]
		private Button _tagsTabButton;
		[SerializeField]
		private Button _findAndReplaceTabButton;				
		[SerializeField]
		private GameObject _tagsTabPremiumFeatureIndicator;		
		[SerializeField]
		private FindAndReplaceTabView _findAndReplaceTabView;		
		[SerializeField]
		private FilterByTagsTabView _tagsTabView;		
		[SerializeField]
		private Animator _animator;

		[Header( "Orientation Adjusting Components" )]
		public RectTransform FindTextInputRect;
		public RectTransform ReplaceTextInputRect;
		public RectTransform FindButtonRect;
		public RectTransform ReplaceButtonRect;
		public RectTransform ReplaceAllButtonRect;
		public RectTransform CloseButtonRect;
		public RectTransform TitleRect;
		public RectTransform TagsScrollViewRect ;
		public RectTransform FilterButtonRect;
		public RectTransform TagsCloseButtonRect;
		public MultipleHorizontalLayoutGroup TagsHorizontalLayout;

        private IFindAndReplaceInNodeMenuController _controller;		
        
        public override IMenuController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                // Any controller that does not implement IFindAndReplaceInNodeMenuController is
                // stored as null. The click and orientation handlers check for that null.
                _controller = value as IFindAndReplaceInNodeMenuController;
            }
        }

        public override Menus MenuType
        {
            get
            {
                return Menus.Find;
            }
        }
		
		public override void Initialize()
		{
            base.Initialize();
							
			_findAndReplaceTabView.Initialize( _controller.FindAndReplaceTab );	
			_tagsTabView.Initialize( _controller.FilterByTagsTab );
            // The premium badge is set only here, so it reflects the lock state at initialization
            // time.
            _tagsTabPremiumFeatureIndicator.gameObject.SetActive( _controller.ShouldShowFilterByTagsPremiumIndicator );

			// Rebind resets the animator to its default state, clearing any tab-switch state left
			// from an earlier opening.
			_animator.Rebind();
		}

		public override void Open()
		{
			base.Open();
			
			// Both tab views are opened here; a later Show call closes the one that is not chosen.
			_findAndReplaceTabView.Open();
			_tagsTabView.Open();
		}

		public override void Close()
		{
			base.Close();

			_findAndReplaceTabView.Close();
			_tagsTabView.Close();
		}

		public override void OnDeviceOrientationChanged( DeviceOrientation newOrientation )
		{
			base.OnDeviceOrientationChanged( newOrientation );

			// The tag tab is re-initialized after orientation or resolution changes so it is laid
			// out again for the new panel. This is skipped until a controller has been set.
			if( _controller != null )
			{
				_tagsTabView.Initialize( _controller.FilterByTagsTab );
			}
		}

		public override void OnResolutionChanged( Vector2 newResolution )
		{
			base.OnResolutionChanged( newResolution );

			if( _controller != null )
			{
				_tagsTabView.Initialize( _controller.FilterByTagsTab );
			}
		}

		protected void Awake()
		{
			_findAndReplaceTabButton.onClick.AddListener( OnOpenFindAndReplaceTab );
			_tagsTabButton.onClick.AddListener( OnOpenTagsTab );
		}

		private void OnOpenTagsTab()
		{
			if( _controller != null )
            {
                _controller.OnFilterByTagsTabClicked();
            }
		}

		public void ShowFilterByTagsTab()
		{
			_tagsTabView.Open();
			_findAndReplaceTabView.Close();

			// Both triggers are reset before one is set, so a trigger still pending from an
			// earlier click cannot fire a second transition afterward.
			_animator.ResetTrigger( "OpenTagsTab" );
			_animator.ResetTrigger( "OpenFindAndReplaceTab" );
			_animator.SetTrigger( "OpenTagsTab" );
		}
		
		private void OnOpenFindAndReplaceTab()
		{
			if( _controller != null )
            {
                _controller.OnFindAndReplaceTabClicked();
            }
		}

		public void ShowFindAndReplaceTab()
		{
			_tagsTabView.Close();
			_findAndReplaceTabView.Open();

			_animator.ResetTrigger( "OpenTagsTab" );
			_animator.ResetTrigger( "OpenFindAndReplaceTab" );
			_animator.SetTrigger( "OpenFindAndReplaceTab" );
		}
	}
}
