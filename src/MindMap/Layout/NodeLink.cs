/*
 * Draws a line between two node cores as a four-point LineRenderer whose end segments carry the
 * gradient's alpha fade. Awake caches the gradient and width, so Color and UpdateLink must not run
 * before it; NodeLinksManager sets Scale and calls UpdateLink every frame.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeLink : CachedBehaviour
    {
        public LineRenderer LinkRenderer;
        [HideInInspector]
        public NodeCore FromCore;
        [HideInInspector]
        public NodeCore ToCore;
        [HideInInspector]
        public float Scale;

        private float _lineRendererWidth;
        private Gradient _colorGradient;
        private GradientColorKey[] _gradientColorKeys;
        private GradientAlphaKey[] _gradientAlphaKeys;
        [SerializeField]
        private float _transparencyDistance = 0.5f;

        /// <summary>
        /// Write-only: every color key gets the same color, while key times and alpha keys stay as
        /// they are.
        /// </summary>
        public Color Color
        {
            set
            {
                for (int i = 0; i < _gradientColorKeys.Length; i++)
                {
                    _gradientColorKeys[i].color = value;
                }

                _colorGradient.colorKeys = _gradientColorKeys;
                LinkRenderer.colorGradient = _colorGradient;
            }
        }

        protected void Awake()
        {
            LinkRenderer.useWorldSpace = true;
            // Four points: both attachment points plus one inner point near each, so the
            // gradient's fades can sit on the short end segments.
            LinkRenderer.positionCount = 4;
            
            _colorGradient = LinkRenderer.colorGradient;
            _gradientColorKeys = _colorGradient.colorKeys;
            _gradientAlphaKeys = _colorGradient.alphaKeys;
            
            _lineRendererWidth = LinkRenderer.widthMultiplier;
        }

        public void Setup(NodeCore from, NodeCore to)
        {
            FromCore = from;
            ToCore = to;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            UpdateLink();
        }

        public void UpdateLink()
        {
            // Each endpoint is the node position plus the offset its core returns for the
            // direction pointing from the other node toward it.
            Vector3 toAttachmentPointDirection = (ToCore.CachedTransform.position - FromCore.CachedTransform.position).normalized;
            Vector3 toAttachmentPoint = ToCore.CachedTransform.position + ToCore.GetAttachmentPoint(toAttachmentPointDirection);
            Vector3 fromAttachmentPointDirection = (FromCore.CachedTransform.position - ToCore.CachedTransform.position).normalized;
            Vector3 fromAttachmentPoint = FromCore.CachedTransform.position + FromCore.GetAttachmentPoint(fromAttachmentPointDirection);
            float maxDistance = Vector3.Distance(toAttachmentPoint, fromAttachmentPoint);
            // The fade length is capped at a quarter of the gap so the two end segments never
            // meet. Example: a gap of 4 with the default 0.5 keeps 0.5, and the alpha keys land at
            // 0.125 and 0.875; a gap of 1 gives 0.25 and keys at 0.25 and 0.75.
            float transparencyDistance = Mathf.Min(_transparencyDistance, maxDistance * 0.25f);
            
            LinkRenderer.SetPosition(0, fromAttachmentPoint);
            LinkRenderer.SetPosition(1, fromAttachmentPoint + toAttachmentPointDirection * transparencyDistance);
            LinkRenderer.SetPosition(2, toAttachmentPoint + fromAttachmentPointDirection * transparencyDistance);
            LinkRenderer.SetPosition(3, toAttachmentPoint);

            LinkRenderer.widthMultiplier = _lineRendererWidth * Scale;
            float alphaOffset = transparencyDistance / maxDistance;
            // Alpha keys 1 and 2 are moved to the inner points, so the gradient needs at least
            // three alpha keys.
            _gradientAlphaKeys[1].time = alphaOffset;
            _gradientAlphaKeys[2].time = 1 - alphaOffset;
            _colorGradient.alphaKeys = _gradientAlphaKeys;
            LinkRenderer.colorGradient = _colorGradient;
        }

        public void Clear()
        {
            FromCore = null;
            ToCore = null;
        }
    }
}
