/*
 * Gives labels only to image nodes, the reverse of the LabelsManager check.
 */
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class ImageLabelsManager : LabelsManager
    {
        protected override bool IsVisualRequired(NodeCore core)
        {
            return core.Node.ImageData != null;
        }
    }
}
