/*
 * Displays the node's cropped image and four buttons that forward to the controller. The crop
 * button is enabled only when the controller reports that a cropped image was loaded. Initialize
 * copies the controller's current texture and crop flag, and the write-only CroppedImage and
 * IsCropEnabled properties let the controller update them when its import finishes later.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class EditNodeImagePopupView : PopupView
    {
        [SerializeField] Button _addNewImageButton;
        [SerializeField] Button _editCropButton;
        [SerializeField] Button _deleteImageButton;
        [SerializeField] Button _cancelButton;
        [SerializeField] RawImage _croppedImage;

        IEditNodeImagePopupController _controller;

        public override IPopupController Controller
        {
            get => _controller;
            set => _controller = value as IEditNodeImagePopupController;
        }
        public override Popups PopupType => Popups.EditNodeImagePopup;

        public override void Initialize()
        {
            _croppedImage.texture = _controller.CroppedImage;
            // While the import is still running or after it failed, the flag is false and the crop
            // button stays disabled.
            _editCropButton.interactable = _controller.IsCropEnabled;
        }

        public Texture CroppedImage
        {
            set
            {
                _croppedImage.texture = value;
            }
        }

        public bool IsCropEnabled
        {
            set
            {
                _editCropButton.interactable = value;
            }
        }

        protected void Awake()
        {
            // Listeners are added in Awake, once per component instance, and removed in OnDestroy.
            _addNewImageButton.onClick.AddListener(OnAddNewImage);
            _deleteImageButton.onClick.AddListener(OnDeleteImage);
            _editCropButton.onClick.AddListener(EditCropButton);
            _cancelButton.onClick.AddListener(OnCancel);
        }

        protected void OnDestroy()
        {
            // The null checks cover buttons already destroyed along with the popup, since
            // destroyed Unity objects compare equal to null.
            if (_addNewImageButton != null) {
                _addNewImageButton.onClick.RemoveAllListeners();
            }
            if (_deleteImageButton != null) {
                _deleteImageButton.onClick.RemoveAllListeners();
            }
            if (_editCropButton != null) {
                _editCropButton.onClick.RemoveAllListeners();
            }
            if (_cancelButton != null) {
                _cancelButton.onClick.RemoveAllListeners();
            }
        }

        void OnCancel()
        {
            _controller.OnClose();
        }

        void EditCropButton()
        {
            _controller.OnEditCrop();
        }

        void OnDeleteImage()
        {
            _controller.OnDeleteImage();
        }

        void OnAddNewImage()
        {
            _controller.OnAddNewImage();
        }
    }
}
