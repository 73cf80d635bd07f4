using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.MindMap.UI
{
    /// <summary>
    /// Line shown under the outline item that the dragged nodes would be placed into, with the
    /// depth they would get there.
    /// </summary>
    public class PlaceDraggedOutlineItemIndicator : CachedBehaviour
    {
        [SerializeField]
        private GameObject _depthIndicator;
        [SerializeField]
        private TextMeshProUGUI _depthText;

        public bool IsActive
        {
            set { gameObject.SetActive(value); }
        }

        public bool IsDepthIndicatorActive
        {
            set { _depthIndicator.SetActive(value); }
        }

        public int Depth
        {
            set { _depthText.text = value.ToString(); }
        }
    }
}
