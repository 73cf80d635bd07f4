/*
 * Sizes its own RectTransform to show the RawImage texture at its native aspect ratio, as large as
 * fits within a container RectTransform. With no texture it takes the container's size. AdjustSize
 * must be called explicitly and only after Awake has cached the RawImage.
 */
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    [RequireComponent(typeof(RawImage))]
	public class AdjustSizeToKeepAspectInRawImage : CachedBehaviour
	{
        [SerializeField]
        private RectTransform _containerRectTransform;

	    private RawImage _rawImage;
        
        private void Awake ()
	    {
	        _rawImage = GetComponent<RawImage> ();
	    }

        public void AdjustSize()
        {
            var texture = _rawImage.texture;

            if (texture == null)
            {
                CachedRectTransform.SetSize (_containerRectTransform.GetSize ());
                return;
            }

            var size = Vector2.one;
            var containerSize = _containerRectTransform.GetSize ();
            // Landscape textures use height over width; square and portrait textures go to the
            // else branch, which uses width over height.
            if (texture.width > texture.height)
            {
                var aspect = ((float)texture.height / (float)texture.width);
                var containerAspect = containerSize.y / containerSize.x;
                // Taking the smaller aspect fits the image by whichever container side limits it
                // first.
                var finalAspect = Mathf.Min (aspect, containerAspect);
                // With a 1000x800 container: containerAspect 0.8, height 1000*0.5625=562.5, width
                // 562.5/0.5625=1000.
                size = new Vector2((containerSize.x * finalAspect) / aspect, containerSize.x * finalAspect );
            }
            else
            {
                // A 600x800 texture in a 1000x800 container gives aspect 0.75 and containerAspect
                // 1.25. With finalAspect 0.75, the width is 800*0.75=600 and the height is
                // 600/0.75=800.
                var aspect = ((float)texture.width / (float)texture.height);
                var containerAspect = containerSize.x / containerSize.y;
                var finalAspect = Mathf.Min (aspect, containerAspect);
                size = new Vector2(containerSize.y * finalAspect, (containerSize.y * finalAspect) / aspect );
            }
            CachedRectTransform.SetSize (size);
        }
    }
}
