/*
 * Takes two screenshots of the mind map and writes images to the cache folder, leaving the
 * platform-specific capture to subclasses. MakeScreenShot hides node action menus and shows the
 * watermark unless the ScreenCapture premium feature is unlocked. It then captures without
 * background and then with background, hides the watermark and shows the menus again. The paths
 * returned by the subclass captures are kept in the two public properties. CacheImage encodes a
 * texture as PNG under the cache data path and returns that path, or null if encoding or writing
 * throws.
 */
using System;
using System.IO;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Localization;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
    /// <summary>
    /// Base class for screenshot managers. Contains common logic, but not a platform specific logic.
    /// </summary>
    public abstract class ScreenShotManagerBase : MonoBehaviour
    {
        /// <summary>
        /// hh gives a 12-hour hour with no AM/PM marker.
        /// </summary>
        private const string TimeFormat = "yyyy.MM.dd hh_mm_ss";

        public string ScreenShotWithBackground { get; set; }

        public string ScreenShotWithoutBackground { get; set; }

        protected abstract string MakeNoBackgroundScreenShot(string fileName);

        protected abstract string MakeWithBackgroundScreenShot(string fileName);

        private PremiumFeaturesManager _premiumFeaturesManager;
        private LocalizationManager _localizationManager;
        private ScreenShotWaterMark _screenShotWaterMark;
        private MindMapVisualsManager _mindMapVisualsManager;

        protected virtual void Awake()
        {
            _screenShotWaterMark = ServiceLocator.Resolve<ScreenShotWaterMark>();
            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _mindMapVisualsManager = ServiceLocator.Resolve<MindMapVisualsManager>();
        }

        public void MakeScreenShot()
        {
            _mindMapVisualsManager.HideAllElements<NodeActionMenu>();
            
            var isScreenCaptureFeatureUnlocked =
                _premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.ScreenCapture);

            _screenShotWaterMark.gameObject.SetActive(!isScreenCaptureFeatureUnlocked);
            // This name ends in " .png", with a space before the extension, and the second name
            // does not. The two files therefore get distinct names even when both timestamps fall
            // in the same second.
            var fileName = _localizationManager.GetFormattedString("screen_shot_file_name", DateTime.Now.ToString(TimeFormat)) + " .png";
                
            ScreenShotWithoutBackground = MakeNoBackgroundScreenShot(fileName);
            
            var fileName2 = _localizationManager.GetFormattedString("screen_shot_file_name", DateTime.Now.ToString(TimeFormat)) + ".png";
            
            ScreenShotWithBackground = MakeWithBackgroundScreenShot(fileName2);

            // The watermark is turned off after capturing, whether or not the feature is unlocked.
            _screenShotWaterMark.gameObject.SetActive(false);
            
            _mindMapVisualsManager.ShowAllElements<NodeActionMenu>();
        }

        protected string CacheImage(Texture2D texture, string imageName)
        {
            // The file name is appended after a forward slash. WriteAllBytes overwrites any
            // existing file with that name.
            var screenshotPath = FileUtils.GetCacheDataPath() + "/" + imageName;
            try
            {
                var data = texture.EncodeToPNG();
                File.WriteAllBytes(screenshotPath, data);
            }
            catch (Exception e)
            {
                // Failures are logged and reported to the subclass as a null path instead of being
                // rethrown.
                Log.Error(e);
                return null;
            }

            return screenshotPath;
        }
    }
}
