/*
 * Input handler for a released press on an object that carries a NodeCore. It reports the node
 * through OnNodeSelectedAction and marks the hit as handled; other objects stay unhandled. Its
 * priority value is 6, against 4 for NodeUnpressHandler.
 */
using System;
using Scripts.Input;
using Scripts.MindMap.Layout;

namespace Scripts.MindMap
{
    public class SelectNodeByTap : UnpressHandlerBase
    {
        public event Action<NodeCore> OnNodeSelectedAction;
        public override int PressHandlingPriority => 6;

        protected override bool ProcessGameObjectHit(UnityEngine.GameObject obj)
        {
            var nodeCore = obj.GetComponent<NodeCore>();
            if (nodeCore == null)
            {
                return false;
            }
            
            OnNodeSelectedAction?.Invoke(nodeCore);
            return true;
        }
    }
}
