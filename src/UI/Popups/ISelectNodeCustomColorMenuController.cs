/*
 * Menu controller for custom node color: color data, color pick by id, an affect-children toggle,
 * and confirm and view-initialized callbacks.
 */
using Scripts.MindMap.Data;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface ISelectNodeCustomColorMenuController : Menus.IMenuController
    {
        NodeColorData[] ColorsData { get; }

        void OnConfirmed();
        void OnShouldAffectChildrenValueChanged(bool newValue);
        void OnColorSelected(int colorId);
        void OnViewInitialized();
    }
#pragma warning restore
}
