/*
 * Acts as the find-and-replace tab controller for mind map nodes. It reads the search and replace
 * strings from the view, passes them to the shared NodeFindAndReplaceManager, and shows a
 * localized "no search results" popup that contains the search string when the manager finds
 * nothing. The manager's state is cleared when the tab closes or the menu terminates, so a later
 * search starts fresh.
 */
using Scripts.UI.Menus;
using Scripts.MindMap;
using Scripts.Utils;
using Scripts.MindMap.Data;
using Scripts.UI.Popups;
using Scripts.Localization;

namespace Scripts.UI.Menus
{
    public class FindAndReplaceTab : FindAndReplaceTabController
    {
        private readonly NodeFindAndReplaceManager _findAndReplaceManager;
        private readonly PopupsManager _popupsManager;

        private readonly LocalizationManager _localizationManager;

        public FindAndReplaceTab()
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _findAndReplaceManager = ServiceLocator.Resolve<NodeFindAndReplaceManager>();
        }

        public override void OnBeforeTabOpen()
        {
        }

        public override void OnBeforeTabClose()
        {
            _findAndReplaceManager.Clear();
        }

        public override void OnBeforeTerminate()
        {
            _findAndReplaceManager.Clear();
        }

        public override void OnFind()
        {
            _findAndReplaceManager.FindNext(View.SearchString);
            if (_findAndReplaceManager.NoSearchResults)
            {
                MessagePopup popup = new MessagePopup(_localizationManager.GetFormattedString("no_search_results", View.SearchString));
                _popupsManager.RequestShowPopup(popup);
            }
        }

        public override void OnReplaceAll()
        {
            // ReplaceAll takes the replacement first and the search string second. Swapping them
            // would search for the replacement text.
            _findAndReplaceManager.ReplaceAll(View.ReplaceString, View.SearchString);
            if (_findAndReplaceManager.NoSearchResults)
            {
                MessagePopup popup = new MessagePopup(_localizationManager.GetFormattedString("no_search_results", View.SearchString));
                _popupsManager.RequestShowPopup(popup);
            }
        }

        public override void OnReplace()
        {
            bool replaced = _findAndReplaceManager.Replace(View.ReplaceString, View.SearchString);
            // The popup appears only when nothing was replaced and the manager also reports no
            // results. A replace that fails while matches still exist stays silent.
            if (!replaced && _findAndReplaceManager.NoSearchResults)
            {
                MessagePopup popup = new MessagePopup(_localizationManager.GetFormattedString("no_search_results", View.SearchString));
                _popupsManager.RequestShowPopup(popup);
            }
        }
    }
}
