/*
 * Holds a cast device's id and display name for use by the cast service and its callers.
 */
namespace Scripts.Cast
{
    public class CastDeviceInfo
    {
        public string DeviceId;
        public string DeviceName;
    }
}
