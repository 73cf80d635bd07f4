/*
 * Turns TouchPad drag input into mind map rotation. Each input event multiplies the 2D direction
 * by _maxRotationSpeed and the frame's delta time to get angles. It asks the layout manager to
 * rotate around the selected rotation center if there is one, otherwise to rotate the whole map.
 * The end of a drag is relayed as OnRotationStopped. The subscriptions made in Awake are removed
 * in OnDestroy.
 */
using System;
using Scripts.MindMap;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    [RequireComponent(typeof(TouchPad))]
    public class MindMapRotationController : CachedBehaviour, IService
    {
        [SerializeField][Tooltip("Degrees per second.")] private float _maxRotationSpeed;

        private MindMapLayoutManager _layoutManager;
        private TouchPad _touchPad;
        private MindMapRotationCenterSelector _mindMapRotationCenterSelector;
        public event System.Action OnRotationStopped;

        protected void Awake()
        {
            _mindMapRotationCenterSelector = ServiceLocator.Resolve<MindMapRotationCenterSelector>();
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _touchPad = GetComponent<TouchPad>();
            _touchPad.OnUserInput += OnRotateMindMap;
            _touchPad.OnDragEnded += OnDragEnded;
        }

        private void OnDragEnded()
        {
            if (OnRotationStopped != null)
            {
                OnRotationStopped();
            }
        }

        protected void OnDestroy()
        {
            // _touchPad is only assigned in Awake, so the check skips unsubscribing when Awake
            // never ran.
            if (_touchPad != null)
            {
                _touchPad.OnUserInput -= OnRotateMindMap;
                _touchPad.OnDragEnded -= OnDragEnded;
            }
        }

        private void OnRotateMindMap(Vector2 inputDireciton)
        {
            // Input x becomes the X angle and y the Y angle, and z stays zero. For example,
            // direction (1, 0) at speed 90 with a delta time of 0.02 gives (1.8, 0, 0).
            var angles = new Vector3(inputDireciton.x, inputDireciton.y) * _maxRotationSpeed * Time.deltaTime;

            if (_mindMapRotationCenterSelector.RotatioCenter != null)
            {
                _layoutManager.RotateMindMapAround(_mindMapRotationCenterSelector.RotatioCenter, angles);
            }
            else
            {
                _layoutManager.RotateMindMap(angles);
            }
        }

        public System.Type ServiceType
        {
            get
            {
                return GetType();
            }
        }
    }
}
