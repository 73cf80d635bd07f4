// Stand-in for Unity's UnityEngine.SpatialTracking.TrackedPoseDriver (stubs/UnityEngine/SpatialTracking): on a device without AR no pose arrives, so it leaves its transform alone.
namespace UnityEngine.SpatialTracking
{
    public class TrackedPoseDriver : MonoBehaviour
    {
    }
}
