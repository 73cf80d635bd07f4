/*
 * Keeps one pooled ArrowView per connected node pair, keyed by the string "fromId=toId". Every
 * LateUpdate it refreshes each arrow and then rolls it toward the mind map camera. That order
 * matters because Refresh resets the rotation that FaceCamera adjusts.
 */
using Scripts.ARCoreExtensions;
using Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    /// <summary>
    /// Controls instatiation and pooling of node arrows
    /// </summary>
    [RequireComponent(typeof(GameObjectPool))]
    public class ArrowsManager : MonoBehaviour
    {
        private GameObjectPool _arrowsPool;
        /// <summary>
        /// Keys depend on order: "a=b" and "b=a" are different arrows, so callers must pass the ids
        /// in a consistent order.
        /// </summary>
        private readonly Dictionary<string, ArrowView> _arrowsById = new Dictionary<string, ArrowView>();
        private Transform _cameraTransform;

        protected void Awake()
        {
            _cameraTransform = ServiceLocator.Resolve<MindMapCamera>().CachedTransform;
            _arrowsPool = GetComponent<GameObjectPool>();
        }

        /// <summary>
        /// Checks is arrow between nodes exists without differentiating arrows to and from nodes
        /// </summary>
        /// <param name="fromId">should be smaller than toID</param>
        /// <param name="toId">should be greater than fromId</param>
        public bool IsExist(string fromId, string toId) => _arrowsById.ContainsKey(CalculateArrowID(fromId, toId));

        public void SetupArrow(NodeCore from, NodeCore to)
        {
            string arrowId = CalculateArrowID(from.Node.ID, to.Node.ID);
            ArrowView view = _arrowsPool.Borrow<ArrowView>();
            view.Setup(from, to);
            // Dictionary.Add throws if the same key is already present, so IsExist should be
            // checked first.
            _arrowsById.Add(arrowId, view);
        }

        public void UpdateArrows()
        {
            foreach (KeyValuePair<string, ArrowView> arrow in _arrowsById)
                arrow.Value.Refresh();
        }

        public void Clear()
        {
            foreach (KeyValuePair<string, ArrowView> arrow in _arrowsById)
                arrow.Value.Clear();
            _arrowsById.Clear();
            // Each view is cleared and the dictionary emptied before every pooled object is handed
            // back.
            _arrowsPool.ReturnAll();
        }

        public void DeleteArrow(string fromId, string toId)
        {
            // Deleting only deactivates the view and drops it from the dictionary; an unknown pair
            // is ignored.
            string id = CalculateArrowID(fromId, toId);
            if (!_arrowsById.TryGetValue(id, out ArrowView arrowView))
                return;
            arrowView.Clear();
            arrowView.gameObject.SetActive(false);
            _arrowsById.Remove(id);
        }

        private string CalculateArrowID(string fromId, string toID)
        {
            return $"{fromId}={toID}";
        }

        private void LateUpdate()
        {
            foreach (KeyValuePair<string, ArrowView> arrow in _arrowsById)
            {
                ArrowView arrowView = arrow.Value;
                arrowView.Refresh();
                arrowView.FaceCamera(_cameraTransform);
            }
        }
    }
}
