/*
 * Applies the base highlighting only to image nodes whose state calls for it.
 */
namespace Scripts.MindMap.Layout
{
    public class ImageHighlightEffectManager : NodeHighlightManager
    {
        protected override bool IsVisualRequired(NodeCore core)
        {
            return core.Node.ImageData != null && CheckIfStateRequiresHighlighting(core);
        }
    }
}
