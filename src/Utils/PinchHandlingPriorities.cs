/*
 * Pinch handling priorities, from tutorial blocker at 0 to camera pinch at 3.
 */
namespace Scripts.Utils
{
#pragma warning disable
    public enum PinchHandlingPriorities
    {
        TutorialBlocker = 0,
        TutorialMindMapRotation = 1,
        MindMapRotation = 2,
        CameraPinch = 3
    }
#pragma warning restore
}
