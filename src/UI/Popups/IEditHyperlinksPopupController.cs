/*
 * Hyperlink popup controller: a string list of links edited or removed by index or replaced whole,
 * with add, confirm and init callbacks and a premium flag.
 */
using System.Collections.Generic;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IEditHyperlinksPopupController : IPopupController
    {
        void OnBeforePopupInitialized();

        void OnEditWebLink(int index);
        bool ShouldShowPremiumIndicator { get; }

        void OnAddHyperlink();
        void OnConfirmChanges();
        void UpdateHyperlinkValues(List<string> hyperlinkValues);

        void OnRemoveLink(int index);
        List<string> Hyperlinks { get; }    
    }
#pragma warning restore
}
