/*
 * Press handling priorities with explicit values, from tutorial blocker at 0 to node select at 6.
 */
namespace Scripts.Utils
{
#pragma warning disable
    public enum PressHandlingPriorities
    {
        TutorialBlocker = 0,
        PopupOutsidePressCloser = 1,
        SelectMindMapRotationCenter = 2,
        PressButton = 3,
        NodePress = 4,
        ArrowPress = 5,
        NodeSelect = 6,
    }
#pragma warning restore
}
