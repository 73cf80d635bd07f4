/*
 * Import menu controller with one action per import source, drive or device.
 */
namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface IImportMenuController : IMenuController
    {
        void OnImportFromGoogleDrive();
        void OnImportFromDevice();
    }
#pragma warning restore
}
