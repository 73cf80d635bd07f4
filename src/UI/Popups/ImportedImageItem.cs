/*
 * One pooled entry in the imported-images list. Setup shows an image's texture and keeps its data,
 * a click raises OnItemSelectedEvent with the item itself, and Clear resets the item for reuse.
 */
using System;
using Scripts.MindMap.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class ImportedImageItem : MonoBehaviour
    {
        [SerializeField] private RawImage _image;
        [SerializeField] private Button _selectButton;
        
        public ImportedImageData ImageData { get; private set; }

        public event Action<ImportedImageItem> OnItemSelectedEvent;

        protected void Awake()
        {
            _selectButton.onClick.AddListener(OnSelected);
        }

        protected void OnDestroy()
        {
            if (_selectButton != null)
            {
                _selectButton.onClick.RemoveAllListeners();
            }
        }

        private void OnSelected()
        {
            // Raises nothing when no handler is attached.
            OnItemSelectedEvent?.Invoke(this);
        }

        public void Setup(ImportedImageData imageData)
        {
            ImageData = imageData;
            _image.texture = ImageData.Texture;
        }

        public void Clear()
        {
            _image.texture = null;
            // Drops every subscriber, so a reused item does not call handlers from its previous
            // popup.
            OnItemSelectedEvent = null;
        }
    }
}
