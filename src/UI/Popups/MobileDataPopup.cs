/*
 * Controller for a yes/no popup with a checkbox that asks whether mobile data may be used. Its
 * texts come from the localization manager by key, and it reports false as the checkbox value.
 * Each button stores the answer in user save data, stores whether to ask again from the checkbox,
 * and closes the view. OnPopupClosed records on the application manager that the request has been
 * made.
 */
using Scripts.Localization;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class MobileDataPopup : IYesNoCheckboxPopupController
	{
        private YesNoCheckboxPopupView _view;
        
        private readonly ApplicationManager 	_applicationManager;
        private readonly LocalizationManager    _localizationManager;

        public MobileDataPopup()
        {
            _localizationManager 	= ServiceLocator.Resolve<LocalizationManager>();
            _applicationManager 	= ServiceLocator.Resolve<ApplicationManager>();
        }

        public Popups PopupType
        {
            get { return Popups.YesNoCheckbox; }
        }

        public PopupView View
        {
            get { return _view; }
            // The setter uses `as`, so any other view type leaves _view null, and both button
            // handlers read the checkbox from _view.
            set { _view = value as YesNoCheckboxPopupView; }
        }

        public string PopupName
        {
            get { return "Mobile Data"; }
        }

        public void Terminate()
        {

        }

        public string MessageText
        {
            get
            {
                return _localizationManager["mobile_data_will_be_used"];
            }
        }

        public string TitleText
        {
            get
            {
                return _localizationManager["mobile_data"];
            }
        }

        public string CheckboxHintText
        {
            get
            {
                return _localizationManager["dont_ask_again"];
            }
        }

        public bool CheckBoxValue
        {
            get
            {
                return false;
            }
        }

        public void OnYesButtonClicked()
        {
            // A ticked checkbox stores false, meaning the question is no longer needed. The yes/no
            // answer itself goes into IsMobileDataAllowed.
            UserSaveDataManager.IsMobileDataRequestNeeded = !_view.CheckboxValue;
            UserSaveDataManager.IsMobileDataAllowed = true;

            View.Close();
        }

        public void OnNoButtonClicked()
        {
            UserSaveDataManager.IsMobileDataRequestNeeded = !_view.CheckboxValue;
            UserSaveDataManager.IsMobileDataAllowed = false;

            View.Close();
        }

        public void OnPopupClosed()
        {
            // Set regardless of which answer was given.
            _applicationManager.IsMobileDataRequested = true;
        }
    }
}
