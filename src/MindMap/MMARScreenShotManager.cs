/*
 * Takes screenshots of the mind map camera, either with its AR background or without it, saves
 * each as a cached image and returns that image's path. Awake resolves the mind map camera and
 * Start points both the renderer and the settings overrider at its cached camera, so captures need
 * Start to have run first. Both captures render into an output, read it into a temporary texture,
 * free the output, cache the texture and then destroy it.
 */
using Scripts.ARCoreExtensions;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Scripts.MindMap
{
    public class MMARScreenShotManager : ScreenShotManagerBase
    {
        [FormerlySerializedAs("_noBackground")] [SerializeField] private RenderIntoTexture _cameraRenderer;
        [SerializeField] private CameraSettingsOverrider _noBackgroundCameraSettingsOverrider;

        private MindMapCamera _mindMapCamera;

        protected override void Awake()
        {
            base.Awake();
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
        }

        private void Start()
        {
            _cameraRenderer.RenderFromCamera = _mindMapCamera.CachedCamera;

            _noBackgroundCameraSettingsOverrider.CameraToOverride = _mindMapCamera.CachedCamera;
        }

        protected override string MakeNoBackgroundScreenShot(string fileName)
        {
            // AR is switched off and the overrider's settings are applied only around the render
            // call. Both are restored, in reverse order, before the texture is read, so the live
            // view returns to its earlier state.
            bool oldState = _mindMapCamera.IsAR;
            _mindMapCamera.IsAR = false;
            var overridedSettings =_noBackgroundCameraSettingsOverrider.GetCameraSettings();
            _noBackgroundCameraSettingsOverrider.OverrideCameraSettings();

            _cameraRenderer.RenderIntoOutput();

            _noBackgroundCameraSettingsOverrider.OverrideCameraSettings(overridedSettings);
            _mindMapCamera.IsAR = oldState;
            Texture2D backgroundTexture = _cameraRenderer.GetTexture2D();
            _cameraRenderer.DisposeOutput();

            string path = CacheImage(backgroundTexture, fileName);
            Object.DestroyImmediate(backgroundTexture);
            return path;
        }

        protected override string MakeWithBackgroundScreenShot(string fileName)
        {
            _cameraRenderer.RenderIntoOutput();

            Texture2D backgroundTexture = _cameraRenderer.GetTexture2D();
            _cameraRenderer.DisposeOutput();
            
            string path = CacheImage(backgroundTexture, fileName);
            Object.DestroyImmediate(backgroundTexture);
            return path;
        }
    }
}
