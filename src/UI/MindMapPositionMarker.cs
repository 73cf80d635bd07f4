/*
 * Screen-edge marker whose DisplayGraphics flag shows or hides only the child image object,
 * leaving the marker itself active so it can still be positioned. Init switches the image on.
 */
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class MindMapPositionMarker : CachedBehaviour
    {
        [SerializeField]
        private Image _markerImage;
        
        private bool _displayGraphics;

        public bool DisplayGraphics
        {
            get { return _displayGraphics; }
            set
            {
                _displayGraphics = value;
                _markerImage.gameObject.SetActive(_displayGraphics);
            }
        }

        public void Init()
        {
            DisplayGraphics = true;
        }
    }
}
