/*
 * Scene references to the mind map camera and the two arrow managers, registered with
 * ServiceLocator so other code can reach them.
 */
using Scripts.MindMap.Layout;
using Scripts.ARCoreExtensions;
using Scripts.UI;
using UnityEngine;

namespace Scripts.Utils
{
    public class SceneComponents : MonoBehaviour
    {
        [Tooltip("Camera that draws mind map.")]
        public Camera mindMapCamera;
        public ArrowsManager UnidirectionalArrowsManager;
        public ArrowsManager BidirectionalArrowsManager;
    }
}
