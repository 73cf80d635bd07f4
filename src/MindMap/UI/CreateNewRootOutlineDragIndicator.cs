/*
 * Drag indicator for creating a new root item. It is shown or hidden by enabling its required
 * Canvas, not the GameObject. IsActive is write-only and looks up the Canvas the first time it is
 * set.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CreateNewRootOutlineDragIndicator : CachedBehaviour
    {
        private Canvas _cachedCanvas;

        public bool IsActive
        {
            set
            {
                if (MonoBehaviourUtils.IsNull(_cachedCanvas))
                {
                    _cachedCanvas = GetComponent<Canvas>();
                }

                _cachedCanvas.enabled = value;
            }
        }
    }
}
