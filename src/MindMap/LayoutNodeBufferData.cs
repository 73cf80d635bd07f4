/*
 * Wraps a layout node as buffered data and records whether it was taken by a cut or a copy. A cut
 * entry stays valid only while NodeStatesManager reports the node in the Cut state, so leaving
 * that state invalidates it without touching the buffer. Setting IsValid to false invalidates
 * either kind until it is set back.
 */
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using Scripts.Utils.Buffer;

namespace Scripts.MindMap
{
    public class LayoutNodeBufferData : IBufferedData
    {
        private readonly LayoutNode _node;
        private readonly NodeStatesManager _nodeStatesManager;
        
        private bool _isValid = true;

        public LayoutNodeBufferData(LayoutNode data, bool isCut)
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _node = data;
            IsCut = isCut;
        }

        public bool IsValid
        {
            get { return _isValid && (!IsCut || _nodeStatesManager.IsInState(_node.ID, LayoutNodeStateType.Cut)); }
            set { _isValid = value; }
        }

        public bool IsCut { get; private set; }

        public object Data
        {
            get { return _node; }
        }
    }
}
