/*
 * Drives the main camera between AR mode (ARCore background on, solid clear colour) and VR mode (a
 * chosen skybox), saving the mode and skybox choice through UserSaveDataManager. The IsAR and IsVR
 * setters call each other to keep the two modes opposite. The early return in IsAR on an unchanged
 * value ends that mutual recursion. Choosing a skybox makes it the only selected one and switches
 * to VR. The camera also cycles focus through the layout's root nodes, using a cached list that is
 * invalidated by Clear and by every command executed, undone or redone. Awake must run before
 * Setup, which applies the saved mode.
 */
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Scripts.ARCoreExtensions
{
    [RequireComponent(typeof(Camera))]
    public class MindMapCamera : CachedBehaviour
    {
        [SerializeField]
        public float viewCenterDistance = 10;

        public GoogleARCore.ARCoreBackgroundRenderer ArBackground;

        [SerializeField]
        private Material _starsSkyboxMaterial;
        [SerializeField]
        private Material _cloudySkyboxMaterial;
        [FormerlySerializedAs("_greenSkyboxMaterial")]
        [SerializeField]
        private Material _comsicSkyboxMaterial;

        /// <summary>
        /// Captured in Awake. It is the focus target in Setup and when there are no root nodes.
        /// </summary>
        private Vector3 _initialPosition;

        /// <summary>
        /// Nullable, so the first assignment to IsAR always runs in full, even when the value is
        /// false.
        /// </summary>
        private bool? _isAR;
        private bool? _isVR;

        private MindMapLayoutManager _mindMapLayoutManager;
        private MindMapCommander _mindMapCommander;

        /// <summary>
        /// When false, _rootNodes is treated as stale and is rebuilt on the next
        /// FocusOnNextRootNode.
        /// </summary>
        private bool _isCounterValid;
        private MindMapCameraAnimations _mindMapCameraAnimations;
        private List<LayoutNode> _rootNodes;
        private int _currentRootIndex;

        private bool _isStarsSkyboxSelected;
        private bool _isCloudySkyboxSelected;
        private bool _isCosmicSkyboxSelected;

        public Camera CachedCamera { get; private set; }
        public bool IsAR
        {
            // A value that was never set reads as false.
            get { return _isAR != null && _isAR.Value == true; }
            set
            {
                // Trace for IsAR = true: the setter stores true, then sets IsVR to false. That
                // setter sets IsAR back to true, which hits this return.
                if(_isAR != null && _isAR.Value == value) { return; }
                _isAR = value;
                UserSaveDataManager.IsArCameraEnabled = _isAR.Value;
                if (_isAR.Value == true)
                {
                    // Only AR forces the solid colour clear. Leaving AR goes through IsVR, which
                    // sets the skybox clear.
                    CachedCamera.clearFlags = CameraClearFlags.SolidColor;
                }
                ArBackground.enabled = value;
                if (value == false)
                {
                    // Drops any custom projection matrix so the camera goes back to its normal
                    // projection outside AR.
                    CachedCamera.ResetProjectionMatrix();
                }
                IsVR = !IsAR;
            }
        }

        public bool IsVR
        {
            get { return _isVR != null && _isVR.Value == true; }
            set
            {
                _isVR = value;
                if(_isVR.Value == true)
                {
                    // Checked in the order cloudy, then stars; otherwise the cosmic material is
                    // used, including when no flag is set.
                    if (IsCloudySkyboxSelected == true)
                    {
                        CachedCamera.clearFlags = CameraClearFlags.Skybox;
                        RenderSettings.skybox = _cloudySkyboxMaterial;
                    }
                    else if(IsStarsSkyboxSelected == true)
                    {
                        CachedCamera.clearFlags = CameraClearFlags.Skybox;
                        RenderSettings.skybox = _starsSkyboxMaterial;
                    }
                    else
                    {
                        CachedCamera.clearFlags = CameraClearFlags.Skybox;
                        RenderSettings.skybox = _comsicSkyboxMaterial;
                    }
                }
                // If the camera was in AR, this turns AR off, which calls back into this setter
                // once more with true before stopping.
                IsAR = !IsVR;
            }
        }

        public bool IsStarsSkyboxSelected
        {
            get { return _isStarsSkyboxSelected; }
            set
            {
                _isStarsSkyboxSelected = value;
                // Selecting this skybox clears the other two flags, both in memory and in the save
                // data. Setting it to false only clears this flag and changes neither the save
                // data nor the mode.
                if (value == true)
                {
                    UserSaveDataManager.IsCloudySkyboxSelected = false;
                    UserSaveDataManager.IsCosmicSkyboxSelected = false;
                    UserSaveDataManager.IsStarsSkyboxSelected = true;
                    _isCloudySkyboxSelected = false;
                    _isCosmicSkyboxSelected = false;
                }
                if(value == true)
                {
                    // Any skybox selection switches to VR, which also disables AR through the IsVR
                    // setter.
                    IsVR = true;
                }
            }
        }

        public bool IsCloudySkyboxSelected
        {
            get { return _isCloudySkyboxSelected; }
            set
            {
                _isCloudySkyboxSelected = value;
                // Same exclusive selection as the stars setter, with cloudy as the chosen skybox.
                if (value == true)
                {
                    UserSaveDataManager.IsCloudySkyboxSelected = true;
                    UserSaveDataManager.IsCosmicSkyboxSelected = false;
                    UserSaveDataManager.IsStarsSkyboxSelected = false;
                    _isCosmicSkyboxSelected = false;
                    _isStarsSkyboxSelected = false;
                }
                if(value == true)
                {
                    IsVR = true;
                }
            }
        }

        public bool IsCosmicSkyboxSelected
        {
            get { return _isCosmicSkyboxSelected; }
            set
            {
                // Same exclusive selection as the stars setter, with cosmic as the chosen skybox.
                _isCosmicSkyboxSelected = value;
                if (value == true)
                {
                    UserSaveDataManager.IsCloudySkyboxSelected = false;
                    UserSaveDataManager.IsCosmicSkyboxSelected = true;
                    UserSaveDataManager.IsStarsSkyboxSelected = false;
                    _isCloudySkyboxSelected = false;
                    _isStarsSkyboxSelected = false;
                }
                if(value == true)
                {
                    IsVR = true;
                }
            }
        }

        public Vector3 WorldViewCenter
        {
            // A point viewCenterDistance units ahead. A camera at the origin looking along +z with
            // distance 10 gives (0, 0, 10).
            get { return CachedTransform.position + CachedTransform.forward * viewCenterDistance; }
        }

        protected void Awake()
        {
            _initialPosition = transform.position;
            CachedCamera = GetComponent<Camera>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _mindMapCommander = ServiceLocator.Resolve<MindMapCommander>();
            _mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
            // Any change to the map may add or remove roots, so each of these events only marks
            // the cached list stale.
            _mindMapCommander.OnCommandExecutedAction += OnMindMapAltered;
            _mindMapCommander.OnCommandRedoAction += OnMindMapAltered;
            _mindMapCommander.OnCommandUndoAction += OnMindMapAltered;

            // Loaded into the backing fields, not through the setters, so the VR mode and
            // save-data writes are not triggered before Setup.
            _isCloudySkyboxSelected = UserSaveDataManager.IsCloudySkyboxSelected;
            _isCosmicSkyboxSelected = UserSaveDataManager.IsCosmicSkyboxSelected;
            _isStarsSkyboxSelected = UserSaveDataManager.IsStarsSkyboxSelected;

            // With no skybox saved, stars becomes the default and is saved.
            if (_isCloudySkyboxSelected == false && _isCosmicSkyboxSelected == false && _isStarsSkyboxSelected == false)
            {
                _isStarsSkyboxSelected = true;
                UserSaveDataManager.IsStarsSkyboxSelected = true;
            }
        }

        protected void OnDestroy()
        {
            // Unsubscribes so the commander stops calling into a destroyed camera.
            if (_mindMapCommander != null)
            {
                _mindMapCommander.OnCommandExecutedAction -= OnMindMapAltered;
                _mindMapCommander.OnCommandRedoAction -= OnMindMapAltered;
                _mindMapCommander.OnCommandUndoAction -= OnMindMapAltered;
            }
        }

        public void Setup()
        {
            // Because _isAR starts null, this first assignment always applies the saved mode,
            // whether AR or VR.
            IsAR = UserSaveDataManager.IsArCameraEnabled;
            _mindMapCameraAnimations.Focus(_initialPosition, 0);
        }

        public void Clear()
        {
            _isCounterValid = false;
        }

        public void ResetCalibrateRootIndex()
        {
            _currentRootIndex = 0;
        }

        /// <summary>
        /// focusing on the map in sequence of the root nodes
        /// </summary>
        public void FocusOnNextRootNode()
        {
            // Visits the roots in turn and wraps around. With 3 roots, successive calls focus on
            // roots 0, 1, 2, 0. The list is rebuilt first if it is stale, which also restarts at
            // index 0.
            if (_isCounterValid == false)
            {
                RebuildRoots();
            }

            if (_rootNodes.Count > 0)
            {
                LayoutNode rootNode = _rootNodes[_currentRootIndex];
                NodeCore nodeCore = _mindMapLayoutManager.GetNodeCore(rootNode.ID);
                _mindMapCameraAnimations.FocusOnNode(nodeCore.CachedTransform.position);
                // The modulo wraps the index, so with 3 roots index 2 goes back to 0.
                _currentRootIndex = (_currentRootIndex + 1) % _rootNodes.Count;
            }
            else
            {
                // An empty layout falls back to the position captured in Awake.
                _mindMapCameraAnimations.Focus(_initialPosition, 0);
            }
        }

        private void RebuildRoots()
        {
            _isCounterValid = true;
            _currentRootIndex = 0;
            // A copy of the layout manager's roots, so the cycling order stays fixed until the
            // next rebuild.
            _rootNodes = new List<LayoutNode>(_mindMapLayoutManager.RootNodes);
        }

        private void OnMindMapAltered(MindMapCommand mindMapCommand)
        {
            _isCounterValid = false;
        }
    }
}
