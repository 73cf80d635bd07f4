/*
 * Takes mind map screenshots, either from the map camera alone or laid over the background camera,
 * and caches them as images. Awake resolves the map camera and the background from the service
 * locator, and Start assigns their cameras to the renderers, so screenshots rely on Start having
 * run. In the background path, the background is rendered into its output first, and the map
 * camera is then rendered into that same output so the map lands on top. Both paths read the
 * result into a Texture2D, release the render output, cache the image under the given name and
 * destroy the texture, returning the cached path.
 */
using Scripts.ARCoreExtensions;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
	public class MM3DScreenShotManager : ScreenShotManagerBase
	{
		[SerializeField]
		private RenderIntoTexture _backgroundRenderer;
		[SerializeField]
		private RenderIntoTexture _noBackground;
		[SerializeField]
		private CameraSettingsOverrider _noBackgroundCameraSettingsOverrider;

		private MindMapCamera _mindMapCamera;
		private MindMapCameraBackground _mindMapCameraBackground;

		protected override void Awake()
		{
			base.Awake();

			_mindMapCameraBackground = ServiceLocator.Resolve<MindMapCameraBackground>();
			_mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
		}

		private void Start()
		{
			_noBackground.RenderFromCamera = _mindMapCamera.CachedCamera;
			_noBackgroundCameraSettingsOverrider.CameraToOverride = _mindMapCamera.CachedCamera;
			_backgroundRenderer.RenderFromCamera = _mindMapCameraBackground.BackgroundCamera;
		}

		protected override string MakeNoBackgroundScreenShot(string fileName)
		{

			bool isAR = _mindMapCamera.IsAR;
			//Store camera AR state, and switch it off when we making screenshot to maintain transparency and shadows;
			_mindMapCamera.IsAR = false;

			// The current settings are captured before the override so the camera can be given
			// them back once the transparent render is done.
			CameraSettingsOverrider.CameraSettings tmpCameraSettings = _noBackgroundCameraSettingsOverrider.GetCameraSettings();
			_noBackgroundCameraSettingsOverrider.OverrideCameraSettings();
			_noBackground.RenderIntoOutput();
			_noBackgroundCameraSettingsOverrider.OverrideCameraSettings(tmpCameraSettings);

			//Restore AR state;
			_mindMapCamera.IsAR = isAR;

			Texture2D screenShot = _noBackground.GetTexture2D();
			_noBackground.DisposeOutput();

			string path = CacheImage(screenShot, fileName);
			// The texture is destroyed right after caching, so the returned path is the only
			// lasting result.
			DestroyImmediate(screenShot);
			return path;
		}

		protected override string MakeWithBackgroundScreenShot(string fileName)
		{
			_backgroundRenderer.RenderIntoOutput();

			_noBackground.RenderInto(_backgroundRenderer.Output);
			Texture2D screenShot = _backgroundRenderer.GetTexture2D();
			_backgroundRenderer.DisposeOutput();

			string path = CacheImage(screenShot, fileName);
			DestroyImmediate(screenShot);
			return path;
		}
	}
}
