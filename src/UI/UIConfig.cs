/*
 * Turns the icon and texture lists set in the inspector into lookup tables once in Awake. After
 * that, callers get sprites through the IconId indexer and textures through GetTexture. Both
 * lookups return null for an id that has no entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.UI
{
    public class UIConfig : MonoBehaviour
    {
        [SerializeField]
        private IconConfig[] icons;

        private readonly Dictionary<IconId, Sprite> iconsById = new Dictionary<IconId, Sprite>();

        [Space, SerializeField]
        private TextureConfig[] _textureConfigs;

        private readonly Dictionary<TextureId, Texture> _texturesById = new Dictionary<TextureId, Texture>();

        /// <summary>
        /// Dictionary.Add throws on a repeated id, so every IconId and every TextureId may appear
        /// only once in its list.
        /// </summary>
        protected void Awake()
        {
            foreach (var icon in icons)
            {
                iconsById.Add(icon.id, icon.icon);
            }
            foreach (var textureConfig in _textureConfigs)
            {
                _texturesById.Add(textureConfig.Id, textureConfig.Texture);
            }

            // The arrays are dropped once copied, so Awake cannot rebuild the tables; a second run
            // would fail on the null arrays.
            icons = null;
            _textureConfigs = null;
        }

        public Sprite this[IconId id]
        {
            get
            {
                iconsById.TryGetValue(id, out var sprite);

                return sprite;
            }
        }

        public Texture GetTexture(TextureId textureId)
        {
            _texturesById.TryGetValue(textureId, out var texture);

            return texture;
        }

        [System.Serializable]
        public class IconConfig
        {
            public IconId id;
            public Sprite icon;
        }
        
        [System.Serializable]
        public class TextureConfig
        {
            public TextureId Id;
            public Texture Texture;
        }
    }
}
