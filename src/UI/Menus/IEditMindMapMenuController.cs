/*
 * Menu controller whose only added action is calibrating rotation.
 */
namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface IEditMindMapMenuController : IMenuController
    {
        void OnCalibrateRotation();
    }
#pragma warning restore
}
