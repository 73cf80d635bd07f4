// Stand-in for UnityEngine.EventSystems.BaseRaycaster: the module a raycast result comes from, and its camera.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }
    }
}
