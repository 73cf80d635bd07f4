/*
 * Lets the user pick a square crop area over an image. The image is fitted into a scroll rect that
 * keeps its aspect ratio. A slider sets the square's side between _cropMinSize and the shorter
 * side of that rect, and FitCrop pushes the square back inside whenever it pokes out. Position and
 * size are exchanged with the controller as fractions of the scroll rect's size, so they stay
 * valid when the screen changes.
 */
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Texture = UnityEngine.Texture;

namespace Scripts.UI.Popups
{
	public class CropImagePopupView : PopupView
	{

		#region Fields

		[SerializeField] private Slider _cropSizeSlider;

		[SerializeField] private RectTransform _cropContainer;
		[SerializeField] private RectTransform _cropImage;
		[SerializeField] private RectTransform _scrollRectTransform;
		[SerializeField] private RectTransform _imageRect;
		[SerializeField] private RectTransform _rawTexture;
		[SerializeField] private RawImage      _imagePreview;
		[SerializeField] private Button        _confirmButton;
		[SerializeField] private Button        _cancelButton;
		[SerializeField] private ScrollRect    _scrollRect;
		[SerializeField] private float		   _cropMinSize;

		#endregion

		private ICropImagePopupController _controller;

		private float _maxCropSize;

		#region Properties

		public override IPopupController Controller
		{
			get { return _controller; }
			set { _controller = value as ICropImagePopupController; }
		}

		public override Popups PopupType
		{
			get { return Popups.CropImage; }
		}

		#endregion

		public override void Initialize()
		{
			Image = _controller.Image;
			CalculateSize();

			_cropSizeSlider.value = _cropSizeSlider.minValue;

			// Stored positions are fractions with 0.5 at the centre, while the container's local
			// position is measured from the centre: (0.75, 0.5) on an 800x400 rect becomes a local
			// offset of (200, 0).
			Vector2 cropOffset = _controller.CropPosition - Vector2.one * 0.5f;
			_cropContainer.SetLocalPosition(cropOffset.MultiplyAxis(_scrollRectTransform.GetSize()));

			if (_controller.CropSize != Vector2.zero)
			{
				Vector2 scrollViewSize = _scrollRectTransform.GetSize();

				Vector2 cropSize = _controller.CropSize.MultiplyAxis(scrollViewSize);

				// Reverses the size mapping in OnCropSizeChanged: with min 100, max 400 and a
				// stored width of 0.5 on a 500 px rect, the side is 250 px, which is half of the
				// slider range.
				_cropSizeSlider.value = Mathf.Lerp(_cropSizeSlider.minValue, _cropSizeSlider.maxValue,
					(cropSize.x - _cropMinSize) / (_maxCropSize - _cropMinSize));
			}

			// Applies the size explicitly, because the slider's listener does not fire when its
			// value is unchanged.
			OnCropSizeChanged(_cropSizeSlider.value);
		}

		public override void Close()
		{
			if (_controller != null && _controller.OnViewClosed != null)
			{
				_controller.OnViewClosed();
			}

			base.Close();
		}


		private void OnPopupSizeChanged()
		{
			// After a rotation or resolution change, the scroll rect is refitted and the slider is
			// worked out again from the controller's stored crop size. Then the square is resized
			// and refitted into the new bounds.
			CalculateSize();

			if (_controller.CropSize != Vector2.zero)
			{
				Vector2 scrollViewSize = _scrollRectTransform.GetSize();

				Vector2 cropSize = _controller.CropSize.MultiplyAxis(scrollViewSize);

				_cropSizeSlider.value = Mathf.Lerp(_cropSizeSlider.minValue, _cropSizeSlider.maxValue,
					(cropSize.x - _cropMinSize) / (_maxCropSize - _cropMinSize));
			}

			OnCropSizeChanged(_cropSizeSlider.value);
		}

		public override void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
		{
			base.OnDeviceOrientationChanged(newOrientation);

			OnPopupSizeChanged();
		}

		public override void OnResolutionChanged(Vector2 newResolution)
		{
			base.OnResolutionChanged(newResolution);

			OnPopupSizeChanged();
		}

		#region Properties

		public Texture Image
		{
			get { return _imagePreview.texture; }
			set
			{
				_imagePreview.texture = value;
			}
		}

		public Vector2 CropPosition
		{
			get
			{
				Vector2 containerSize = _scrollRectTransform.GetSize();

				// Reverses the mapping in Initialize: the container's offset from the centre, plus
				// half the size, divided by the size, gives fractions from 0 to 1 with 0.5 at the
				// centre.
				Vector2 rect = _cropContainer.GetRectLocalPosition() + containerSize / 2;
				rect.x /= containerSize.x;
				rect.y /= containerSize.y;

				return rect;
			}
		}

		public Vector2 CropSize
		{
			get
			{
				Vector2 scrollViewSize = _scrollRectTransform.GetSize();

				Vector2 value = _cropImage.GetSize();
				value.x /= scrollViewSize.x;
				value.y /= scrollViewSize.y;

				return value;
			}
		}

		#endregion

		protected void Awake()
		{
			_cropSizeSlider.onValueChanged.AddListener(OnCropSizeChanged);
			_confirmButton.onClick.AddListener(OnConfirm);
			_cancelButton.onClick.AddListener(OnCancel);
		}

		protected void OnDestroy()
		{
			if (_cropSizeSlider != null)
			{
				_cropSizeSlider.onValueChanged.RemoveListener(OnCropSizeChanged);
			}

			if (_confirmButton != null)
			{
				_confirmButton.onClick.RemoveListener(OnConfirm);
			}

			if (_cancelButton != null)
			{
				_cancelButton.onClick.RemoveListener(OnCancel);
			}
		}

		#region Methods

		private void CalculateSize()
		{
			Vector2 rect = _imageRect.GetSize();
			Vector2 scrollSize;
			// Fits the image into _imageRect while keeping its aspect ratio. Taking the smaller of
			// the image and view ratios keeps the result inside the view. A 2000x1000 image in an
			// 800x600 rect gives 800x400; in an 800x300 rect it gives 600x300. Square images take
			// the second branch.
			if (Image.width > Image.height)
			{
				float imageRatio = (float)Image.height / Image.width;
				float viewRatio = rect.y / rect.x;
				float ratio = Mathf.Min(imageRatio, viewRatio);

				scrollSize = new Vector2(rect.x * ratio / imageRatio, rect.x * ratio);

				_scrollRectTransform.SetSize(scrollSize);
			}
			else
			{
				float imageRatio = (float)Image.width / Image.height;
				float viewRatio = rect.x / rect.y;
				float ratio = Mathf.Min(imageRatio, viewRatio);

				scrollSize = new Vector2(rect.y * ratio, rect.y * ratio / imageRatio);

				_scrollRectTransform.SetSize(scrollSize);
			}

			// The crop is square, so its largest side is the shorter side of the fitted rect.
			_maxCropSize = Mathf.Min(scrollSize.x, scrollSize.y);
		}

		private void OnCropSizeChanged(float sliderValue)
		{
			// Divides by the length of the slider's range, so on a 0 to 1 slider a value of 0.5
			// gives a side halfway between _cropMinSize and _maxCropSize.
			float normalValue = sliderValue / (_cropSizeSlider.maxValue - _cropSizeSlider.minValue);
			float size = Mathf.Lerp(_cropMinSize, _maxCropSize, normalValue);
			_cropImage.SetSize(Vector2.one * size);

			// The container is twice the scroll rect minus the square's side: for an 800x400 rect
			// and a 300 px square it becomes 1300x500.
			Vector2 containerSize = _scrollRectTransform.GetSize() * 2;
			containerSize.x -= size;
			containerSize.y -= size;
			_cropContainer.SetSize(containerSize);

			FitCrop();
		}

		private void OnCancel()
		{
			if (_controller.OnCancelButtonClicked != null)
			{
				_controller.OnCancelButtonClicked();
			}
		}

		private void OnConfirm()
		{
			if (_controller.OnConfirmButtonClicked != null)
			{
				_controller.OnConfirmButtonClicked();
			}
		}

		public void FitCrop()
		{
			Vector2 rect = _cropContainer.GetRectLocalPosition();
			Vector2 size = _cropImage.GetSize();

			Vector2[] vectors = new[]
			{
				new Vector2(rect.x - size.x / 2, rect.y - size.y / 2),
				new Vector2(rect.x - size.x / 2, rect.y + size.y / 2),
				new Vector2(rect.x + size.x / 2, rect.y - size.y / 2),
				new Vector2(rect.x + size.x / 2, rect.y + size.y / 2)
			};

			Rect screenRect = new Rect(-_scrollRectTransform.GetSize() / 2, _scrollRectTransform.GetSize());

			Vector2 resultTransformSize = Vector2.zero;
			foreach (Vector2 vector in vectors)
			{
				if (screenRect.Contains(vector))
				{
					continue;
				}

				Vector2 outToRight = Vector2.Max(Vector2.zero, vector - (screenRect.center + screenRect.size / 2));
				Vector2 outToLeft = Vector2.Min(Vector2.zero, vector - (screenRect.center - screenRect.size / 2));

				Vector2 value = Vector2.zero;

				if (Mathf.Approximately(outToRight.x, 0) || Mathf.Approximately(outToLeft.x, 0))
				{
					value.x = outToRight.x + outToLeft.x;
				}

				if (Mathf.Approximately(outToRight.y, 0) || Mathf.Approximately(outToLeft.y, 0))
				{
					value.y = outToRight.y + outToLeft.y;
				}

				// Keeps the largest overshoot on each axis, taking a new value only when that axis
				// has none yet or the signs agree.
				if (Mathf.Approximately(resultTransformSize.x, 0) || Mathf.Approximately(Mathf.Sign(resultTransformSize.x), Mathf.Sign(value.x)))
				{
					resultTransformSize.x = (Mathf.Abs(value.x) > Mathf.Abs(resultTransformSize.x) ? value.x : resultTransformSize.x);
				}

				if (Mathf.Approximately(resultTransformSize.y, 0) || Mathf.Approximately(Mathf.Sign(resultTransformSize.y), Mathf.Sign(value.y)))
				{
					resultTransformSize.y = (Mathf.Abs(value.y) > Mathf.Abs(resultTransformSize.y) ? value.y : resultTransformSize.y);
				}
			}

			if (resultTransformSize != Vector2.zero)
			{
				// Moves the square back by the overshoot: on a rect spanning x from -400 to 400, a
				// 200 px square at x 350 reaches 450, so it moves to 300.
				_cropContainer.SetLocalPosition(rect - resultTransformSize);
			}
		}
		#endregion
	}
}
