/*
 * Drag handling priorities, from tutorial blocker at 0 to camera drag at 4.
 */
namespace Scripts.Utils
{
#pragma warning disable
    public enum DragHandlingPriorities
    {
        TutorialBlocker = 0,
        UIItemsDragController = 1,
        SwipeTrigger = 2,
        HowerButton = 3,
        CameraDrag = 4
    }
#pragma warning restore
}
