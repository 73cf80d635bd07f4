/*
 * Draws a texture on a node through a renderer's material. Clear empties the texture before the
 * element is reused.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeImage : NodeVisualElement
    {
        public Renderer ImageRenderer;
        public Renderer OutlineRenderer;

        public Texture Image
        {
            set
            {
                // Renderer.material gives this renderer its own material instance, so setting the
                // texture doesn't change other renderers that share the material.
                Material material = ImageRenderer.material;
                material.mainTexture = value;
                ImageRenderer.material = material;
            }
        }

        public override void Refresh()
        {
        }

        public override void OnPositionUpdated()
        {
        }

        public override void Clear()
        {
            base.Clear();
            // Removes the texture so a reused element doesn't show the previous node's image.
            Material material = ImageRenderer.material;
            material.mainTexture = null;
            ImageRenderer.material = material;
        }
    }
}
