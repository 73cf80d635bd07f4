/*
 * Controller for cropping an image just imported for a mind map node. It gives the view the node's
 * stored crop, or the centre and a zero size when the node has no image data. On confirm it builds
 * cropped image data from the view's fractions and the import's path and URL, and applies it with
 * an EditNodeImageCommand run by the commander. Each close goes through the view's Close, which
 * calls ViewClosed to unload the imported image and refocus the camera on the node.
 */
using System;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
	public class CropNodeImagePopup : ICropImagePopupController
	{
		private CropImagePopupView      _view;
		private readonly ImportedImageData _imageData;
		private readonly ImportImageManager _importImageManager;
		private readonly LayoutNode        _node;
		private readonly MindMapCommander  _commander;
		private readonly MindMapCameraAnimations _cameraAnimations;

		public CropNodeImagePopup(LayoutNode node, ImportedImageData importedImageData)
		{
			_node = node;
			_cameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
			_commander = ServiceLocator.Resolve<MindMapCommander>();
			_importImageManager = ServiceLocator.Resolve<ImportImageManager>();
			_imageData = importedImageData;
			Image = importedImageData.Texture;
		}

		public Popups PopupType
		{
			get
			{
				return Popups.CropImage;
			}
		}

		#region Properties

		public PopupView View
		{
			get { return _view; }
			set { _view = value as CropImagePopupView; }
		}

		public string PopupName { get { return "Crop Node Image Popup"; } }

		#endregion

		public void Terminate()
		{
			
		}

		public Texture2D Image { get; set; }

		/// <summary>
		/// Each getter returns a delegate to a private handler; the view calls these from its
		/// buttons and from Close.
		/// </summary>
		public Action OnCancelButtonClicked
		{
			get { return OnCancel; }
		}

		public Action OnConfirmButtonClicked
		{
			get { return OnConfirm; }
		}

		public Action OnViewClosed
		{
			get { return ViewClosed; }
		}

		private void ViewClosed()
		{
			if (_imageData != null)
			{
				_importImageManager.UnloadImage(_imageData.ImageId);
			}

			NodeCore nodeCore = ServiceLocator.Resolve<MindMapLayoutManager>().GetNodeCore(_node.ID);
			_cameraAnimations.FocusOnNode(nodeCore.CachedTransform.position);
		}

		public Vector2 CropPosition
		{
			get
			{
				// (0.5, 0.5) is the centre of the image in the view's fraction coordinates.
				return _node.ImageData != null ? new Vector2(_node.ImageData.CropX, _node.ImageData.CropY) : new Vector2(0.5f, 0.5f);
			}
		}

		public Vector2 CropSize
		{
			get
			{
				if (_node.ImageData != null)
				{
					return new Vector2(_node.ImageData.CropWidth, _node.ImageData.CropHeight);
				}

				// A zero size tells the view to leave its slider at the minimum.
				return Vector2.zero;
			}
		}

		protected virtual void OnCancel()
		{
			_view.Close();
		}

		protected void OnConfirm()
		{
			Vector2 cropPos = _view.CropPosition;
			Vector2 cropSize = _view.CropSize;

			CroppedImageData croppedImageData = new CroppedImageData
			{
				FilePath = _imageData.FilePath, Url = _imageData.Url,
				CropX = cropPos.x,
				CropY = cropPos.y,
				CropWidth = cropSize.x,
				CropHeight = cropSize.y
			};

			EditNodeImageCommand command = new EditNodeImageCommand(_node, croppedImageData);

			// The command runs before Close, which unloads the imported image through ViewClosed.
			_commander.Execute(command);

			_view.Close();
		}
	}
}
