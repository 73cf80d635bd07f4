/*
 * Shows the node action menu only for image nodes that are folded, have a hyperlink or a link to a
 * node, or carry a non-empty memo.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{

    public class ImageActionMenuManager : NodeActionMenuManager
    {
        protected override bool IsVisualRequired(NodeCore core)
        {
            return core.Node.ImageData != null &&
                    (core.Node.IsFolded || core.Node.HasHyperlink || core.Node.HasLinkToNode || !string.IsNullOrEmpty(core.Node.Memo));
        }
    }
}
