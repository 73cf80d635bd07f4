/*
 * Base for services that keep at most one pooled visual element per node id. UpdateVisuals asks
 * the subclass whether a node needs a visual. It borrows and attaches one when missing, releases
 * it when no longer needed, and refreshes it otherwise. Delete, Clear and UpdateVisuals all
 * release through DisableElement: detach, clear, re-parent under the pool and deactivate.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public abstract class NodeVisualElementsManager : MonoBehaviour, IService
    {
        [SerializeField]
        private GameObjectPool _elementsPool;

        /// <summary>
        /// Shared with subclasses, which iterate it; entries exist only for elements currently
        /// attached to a node.
        /// </summary>
        protected readonly Dictionary<string, NodeVisualElement> _elementsByNodeId =
            new Dictionary<string, NodeVisualElement>();

        public bool TryGetElement(string nodeId, out NodeVisualElement element)
        {
            return _elementsByNodeId.TryGetValue(nodeId, out element);
        }

        public NodeVisualElement GetElement(string nodeId)
        {
            _elementsByNodeId.TryGetValue(nodeId, out var element);
            return element;
        }

        protected abstract bool IsVisualRequired(NodeCore core);

        /// <summary>
        /// When a subclass returns true, elements are not parented under the node core and keep
        /// their current parent, but their local position is still zeroed.
        /// </summary>
        protected virtual bool IsCustomPosition => false;

        public virtual NodeVisualElement UpdateVisuals(NodeCore core)
        {
            NodeVisualElement element = GetElement(core.Node.ID);

            if (!IsVisualRequired(core))
            {
                if (element != null)
                {
                    DisableElement(element);
                    _elementsByNodeId.Remove(core.Node.ID);
                }

                return null;
            }

            if (element == null)
            {
                element = _elementsPool.Borrow<NodeVisualElement>();
                if (!IsCustomPosition)
                {
                    element.CachedTransform.SetParent(core.CachedTransform, false);
                }

                element.CachedTransform.localPosition = Vector3.zero;
                core.Attach(element);
                _elementsByNodeId[core.Node.ID] = element;
            }

            // Assigned on every call, not just on creation, so a kept element always points at the
            // core being updated.
            element.NodeCore = core;
            element.Refresh();

            return element;
        }

        public void SendOnPositionUpdatedEvent(NodeCore core)
        {
            NodeVisualElement element = GetElement(core.Node.ID);
            if (element != null)
            {
                element.OnPositionUpdated();
            }
        }

        public virtual void Delete(string id)
        {
            NodeVisualElement element = GetElement(id);
            if (element != null)
            {
                DisableElement(element);
                _elementsByNodeId.Remove(id);
            }
        }

        public virtual void Clear()
        {
            foreach (NodeVisualElement element in _elementsByNodeId.Values)
            {
                DisableElement(element);
            }

            _elementsByNodeId.Clear();
        }

        public abstract Type VisualElementType { get; }

        protected void DisableElement(NodeVisualElement element)
        {
            // Detach happens before Clear because the base Clear nulls NodeCore.
            if (element.NodeCore != null)
            {
                element.NodeCore.Dettach(element);
            }

            element.Clear();
            // Re-parenting under the pool's transform takes the element out of the node's
            // hierarchy.
            element.CachedTransform.SetParent(_elementsPool.CachedTransform);
            element.gameObject.SetActive(false);
        }

        public void HideAll()
        {
            foreach (NodeVisualElement element in _elementsByNodeId.Values)
            {
                element.Hide();
            }
        }

        public void ShowAll()
        {
            foreach (NodeVisualElement element in _elementsByNodeId.Values)
            {
                element.Show();
            }
        }

        /// <summary>
        /// Reports the concrete subclass type, so each manager is a distinct service.
        /// </summary>
        public Type ServiceType => GetType();
    }
}
