/*
 * Node editing popup controller: the layout node and its tags tab controller, callbacks for init,
 * tab opens and text selection, and confirm or cancel.
 */
using Scripts.MindMap.Layout;
using Scripts.UI.Components;
using Scripts.UI.Tabs;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IEditNodePopupController : IPopupController
    {
        TagsTabController TagsTabController { get; }

        LayoutNode Node { get; }

        void OnInitialized();

        void OnNameAndDescriptionTabOpened();
        void OnTagsTabOpened();

        void OnTextInputSelected(string text);

        void OnConfirm();
        void OnCancel();
    }
#pragma warning restore
}
