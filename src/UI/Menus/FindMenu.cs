/*
 * Menu controller for the Find menu. It owns the find-and-replace and tag-filter tab controllers
 * and decides which tab the view shows. The constructor resolves its services and creates both
 * tabs before any view is attached, so the view's Initialize can hand them to its tab views.
 * Opening the tag-filter tab depends on the TagFiltering premium feature; while that feature is
 * locked, a premium packs popup is requested instead. A close request from the tag-filter tab asks
 * the menus manager to close this menu.
 */
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.MindMap.Data;
using Scripts.UI.Popups;
using Scripts.UI.Tabs;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
	public class FindMenu : IFindAndReplaceInNodeMenuController
	{
		private FindMenuView _view;        
        private PremiumFeaturesManager _premiumFeaturesManager;
        private PopupsManager _popupsManager;
        private MenusManager _menusManager;
        private PopupsFactory _popupsFactory;

        public FindMenu()
        {
            _popupsFactory = ServiceLocator.Resolve<PopupsFactory>();
            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _menusManager = ServiceLocator.Resolve<MenusManager>();

            FindAndReplaceTab = new FindAndReplaceTab();			
			FilterByTagsTab = new FilterByTagsTab();
			// Subscribed once per FindMenu. The handler unsubscribes itself, so later close
			// requests from the same tab are not handled.
			FilterByTagsTab.OnCloseRequested += OnCloseRequestedByFiltreByTagsTab;
		}

		public Menus MenuType
		{
			get
			{
				return Menus.Find;
			}
		}

		public MenuView View
		{
			get
			{
				return _view;
			}
			set
			{
				// The as-cast stores null for any view that is not a FindMenuView.
				_view = value as FindMenuView;			
			}
		}

        public string MenuName
        {
            get
            {
                return "Find";
            }
        }

        public FindAndReplaceTab FindAndReplaceTab
        {
            get;
            private set;
        }

        public FilterByTagsTab FilterByTagsTab
        {
            get;
            private set;
        }
        
        public void OnFindAndReplaceTabClicked()
        {
            _view.ShowFindAndReplaceTab();
        }

		public void OnFilterByTagsTabClicked()
		{
			if( _premiumFeaturesManager.IsFeatureUnlocked( PremiumFeatureType.TagFiltering ) )
			{
				_view.ShowFilterByTagsTab();
			}
			else
			{
				_popupsManager.RequestShowPopup( _popupsFactory.CreatePremiumPacksPopup() );
			}
		}

        /// <summary>
        /// The view reads this in Initialize to show or hide the premium badge. It is the inverse
        /// of the check OnFilterByTagsTabClicked makes.
        /// </summary>
        public bool ShouldShowFilterByTagsPremiumIndicator
        {
            get
            {
                bool shouldShowPremiumIndicator = !_premiumFeaturesManager.IsFeatureUnlocked( PremiumFeatureType.TagFiltering );

                return shouldShowPremiumIndicator;
            }
        }

        public void OnViewClosed()
        {
        }

        public void Terminate()
        {            
        }

		/// <summary>
		/// Unsubscribing before RequestClose keeps this handler from running again for the same
		/// menu instance.
		/// </summary>
		private void OnCloseRequestedByFiltreByTagsTab()
		{
			FilterByTagsTab.OnCloseRequested -= OnCloseRequestedByFiltreByTagsTab;
			_menusManager.RequestClose( this );
		}
    }
}
