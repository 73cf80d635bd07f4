/*
 * Captures the mind map as two PNG files in the cache folder: one of the map alone and one of the
 * map laid over the background camera's image. Awake resolves the services and Start points the
 * renderers at the map and background cameras, so MakeScreenShot must run after Start.
 * MakeScreenShot hides the node action menus, shows the watermark unless screen capture is
 * unlocked, takes both captures, then restores the menus and hides the watermark. The two cached
 * paths are kept in the public properties.
 */
using System;
using System.IO;
using Scripts.ARCoreExtensions;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Android;

namespace Scripts.MindMap
{
	public class ScreenShotManager : MonoBehaviour
	{
		private const string TimeFormat = "yyyy.MM.dd hh_mm_ss";
		
		[SerializeField]
		private RenderIntoTexture _backgroundRenderer;
		[SerializeField]
		private RenderIntoTexture _noBackground;
		[SerializeField]
		private CameraSettingsOverrider _noBackgroundCameraSettingsOverrider;

		private MindMapCamera _mindMapCamera;
		private PremiumFeaturesManager _premiumFeaturesManager;
		private LocalizationManager _localizationManager;
		private ScreenShotWaterMark _screenShotWaterMark;
		private MindMapVisualsManager _mindMapVisualsManager;
		private MindMapCameraBackground _mindMapCameraBackground;

		/// <summary>
		/// Holds null when writing that file fails.
		/// </summary>
		public string ScreenShotWithBackground { get; set; }
		public string ScreenShotWithoutBackground { get; set; }

		private void Awake()
		{
			_mindMapCameraBackground = ServiceLocator.Resolve<MindMapCameraBackground>();
			_screenShotWaterMark = ServiceLocator.Resolve<ScreenShotWaterMark>();
			_premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
			_mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
			_mindMapVisualsManager = ServiceLocator.Resolve<MindMapVisualsManager>();
		}

		private void Start()
		{
			_noBackground.RenderFromCamera = _mindMapCamera.CachedCamera;
			_noBackgroundCameraSettingsOverrider.CameraToOverride = _mindMapCamera.CachedCamera;
			_backgroundRenderer.RenderFromCamera = _mindMapCameraBackground.BackgroundCamera;
		}

		public void MakeScreenShot()
		{
			_mindMapVisualsManager.HideAllElements<NodeActionMenu>();
			
			bool isPremiumCaptureUnlocked = _premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.ScreenCapture);
			// The watermark is active for both captures, so it appears in both images.
			_screenShotWaterMark.gameObject.SetActive(!isPremiumCaptureUnlocked);

			// The space before the extension makes this name differ from the second file's, even
			// when both timestamps fall in the same second.
			string screenShotWithoutBackgroundFileName = _localizationManager.GetFormattedString("screen_shot_file_name",
				new object[] { DateTime.Now.ToString(TimeFormat) }) + " .png";
			
			ScreenShotWithoutBackground = MakeNoBackgroundSreenShot(screenShotWithoutBackgroundFileName);

			string screenShotFileName = _localizationManager.GetFormattedString("screen_shot_file_name",
				new object[] { DateTime.Now.ToString(TimeFormat) }) + ".png";
			
			ScreenShotWithBackground = MakeWithBackgroundSreenShot(screenShotFileName);
			
			_screenShotWaterMark.gameObject.SetActive(false);
			_mindMapVisualsManager.ShowAllElements<NodeActionMenu>();
		}
		
		private string MakeNoBackgroundSreenShot(string fileName)
		{
			// AR mode is switched off only for this render and then set back to its earlier value.
			bool wasAr = _mindMapCamera.IsAR;
			_mindMapCamera.IsAR = false;
			
			// The current settings are saved first so the camera can be returned to them after the
			// overridden render.
			var overriderSettings = _noBackgroundCameraSettingsOverrider.GetCameraSettings();
			_noBackgroundCameraSettingsOverrider.OverrideCameraSettings();
			_noBackground.RenderIntoOutput();
			_noBackgroundCameraSettingsOverrider.OverrideCameraSettings(overriderSettings);

			_mindMapCamera.IsAR = wasAr;
			
			Texture2D screenShot = _noBackground.GetTexture2D();

			_noBackground.DisposeOutput();
			
			string path = CacheImage(screenShot, fileName);
			
			DestroyImmediate(screenShot);

			return path;
		}
		
		private string MakeWithBackgroundSreenShot(string fileName)
		{
			_backgroundRenderer.RenderIntoOutput();
			// The background must be rendered first, because the map is then drawn on top of that
			// same output texture.
			_noBackground.RenderInto(_backgroundRenderer.Output);
			
			Texture2D screenShot = _backgroundRenderer.GetTexture2D();
			
			// The output is released only after GetTexture2D has copied it into a texture.
			_backgroundRenderer.DisposeOutput();
			
			string path = CacheImage(screenShot, fileName);
			
			// The texture is destroyed only after it has been written to disk.
			DestroyImmediate(screenShot);

			return path;
		}
		
		private string CacheImage(Texture2D texture, string imageName)
		{
			string path = FileUtils.GetCacheDataPath() + "/" + imageName;
			try
			{
				byte[] bytes = texture.EncodeToPNG();
				File.WriteAllBytes(path, bytes);
			}
			catch (Exception e)
			{
				Log.Error(e);
				// A null result lets the caller's property show that no file was saved.
				return null;
			}

			return path;
		}
	}
}
