/*
 * Yes/no popup with checkbox: message, title and hint text, the checkbox value, yes and no clicks,
 * and a closed callback.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IYesNoCheckboxPopupController : IPopupController
    {
        string MessageText { get; }
        string TitleText { get; }
        string CheckboxHintText { get; }
        bool CheckBoxValue { get; }

        void OnYesButtonClicked();
        void OnNoButtonClicked();
        void OnPopupClosed();
    }
#pragma warning restore
}
