using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeView : NodeVisualElement
    {
        public Renderer nodeRenderer;

        public override void OnPositionUpdated()
        {
            // Not used for now
        }

        public override void Clear()
        {
            // Nothing to clear
        }

        public override void Refresh()
        {
            // Nothing to update
        }
    }
}
