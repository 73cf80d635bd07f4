/*
 * Tracks the node cores currently in use, keyed by node id, and borrows them from a pool.
 * SetupCore reuses an existing core for an id or borrows a new one, parents it under the tree and
 * initializes it. Clear and DeleteNodeById reset the cores and stop tracking them.
 */
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeCoresManager : MonoBehaviour
    {
        [SerializeField]
        private GameObjectPool _nodeCoresPool;

        private readonly Dictionary<string, NodeCore> _activeCores = new Dictionary<string, NodeCore>();

        public IEnumerable<NodeCore> ActiveCores
        {
            get { return _activeCores.Values; }
        }

        public NodeCore GetCore(string nodeId)
        {
            NodeCore nodeCore;
            _activeCores.TryGetValue(nodeId, out nodeCore);
            return nodeCore;
        }

        public NodeCore SetupCore(LayoutNode layoutNode, TreeView tree)
        {
            // An existing core for the id is set up again in place, so refreshing a layout doesn't
            // borrow duplicates.
            NodeCore core = GetCore(layoutNode.ID) ?? _nodeCoresPool.Borrow<NodeCore>();
            // The parent core is found only if the parent was set up earlier; otherwise Parent
            // stays null.
            NodeCore parentCore = layoutNode.IsRoot ? null : GetCore(layoutNode.Parent.ID);
            core.CachedTransform.SetParent(tree.CachedTransform);
            core.Setup(layoutNode, parentCore, tree);
            _activeCores[layoutNode.ID] = core;
            return core;
        }

        public void Clear()
        {
            _nodeCoresPool.ReturnAll();
            foreach (NodeCore nodeCore in _activeCores.Values) {
                nodeCore.Clear();
            }

            _activeCores.Clear();
        }

        public void DeleteNodeById(string nodeId)
        {
            NodeCore nodeCore;
            if (_activeCores.TryGetValue(nodeId, out nodeCore)) {
                // Deactivating before Clear lets OnDisable notify the cores colliding with this
                // one while its handlers are still attached. Clear then removes them.
                nodeCore.gameObject.SetActive(false);
                nodeCore.Clear();
                _activeCores.Remove(nodeId);
            }
        }

        public bool IsCoreExist(string nodeId)
        {
            return _activeCores.ContainsKey(nodeId);
        }
    }
}
