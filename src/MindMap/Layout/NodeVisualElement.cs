/*
 * Base for pooled visuals attached to a NodeCore: managers set NodeCore and call Refresh, and
 * Clear unlinks the core before the element goes back to its pool.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public abstract class NodeVisualElement : CachedBehaviour
    {
        public virtual NodeCore NodeCore { get; set; }

        public virtual void Clear()
        {
            NodeCore = null;
        }

        public virtual Vector3 GetAttachmentPoint(Vector3 inDir)
        {
            // Offset opposite to inDir, scaled per axis by half the element's local scale.
            return -inDir.MultiplyAxis(CachedTransform.localScale / 2f);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public abstract void Refresh();

        public abstract void OnPositionUpdated();
    }
}
