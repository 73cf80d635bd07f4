/*
 * Renders a node's text with TextMeshPro, scales it by camera distance and, for static labels,
 * wraps highlighted character ranges in mark tags. Callers queue selection or find-result ranges
 * with the Add...TextEffect methods. Refresh then rebuilds the text, lets the size fitter rescale
 * it and, for non-static labels, resets the VerticalLabelScroller. AdjustToCamera points the
 * label's forward along the line from the camera to the label and shrinks it as the camera
 * approaches.
 */
using System.Collections.Generic;
using System.Text;
using Scripts.MindMap.Data;
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeLabel : NodeVisualElement
    {
        [SerializeField]
        private TMP_Text _label;
        public VerticalLabelScroller Scroller;
        [SerializeField]
        protected TextSizeFitter _sizeFitter;
        [SerializeField]
        protected Renderer _backgroundRenderer;
        [SerializeField]
        private float _minScaleMultiplier = 0.6f;
        /// <summary>
        /// Squared distance at and beyond which the label keeps full size; closer labels shrink
        /// toward _minScaleMultiplier.
        /// </summary>
        [SerializeField]
        private float _startScalingAtDistanceSqr = 50f;

        private MindMapColors _mindMapColors;
        /// <summary>
        /// Last scale written to the label transform, used to skip writes that would change it by
        /// 0.01 or less.
        /// </summary>
        private float _lastLabelScale;
        
        private Transform _labelTransform;

        private NodeStatesManager _nodeStatesManager;
        
        public bool IsTextStatic { get; set; }
        public float Alpha { get; set; }

        public Color TextColor { get; set; }

        private const string HighlightOpenTagFormat = "<mark=#{0}>";
        private const string HighlightCloseTag = "</mark>";

        /// <summary>
        /// Only non-static labels whose scroller also reports a non-static label may scroll;
        /// NodeLabelScroller chooses among these.
        /// </summary>
        public bool CanScroll => !IsTextStatic && !Scroller.IsStaticLabel;


        private struct HighlightData
        {
            public int FromIndex;
            public int ToIndex;
            public Color Color;
        }

        private readonly List<HighlightData> _highlights = new List<HighlightData>();

        public void SetBackgroundMaterial(Material material)
        {
            _backgroundRenderer.sharedMaterial = material;
        }

        private void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _labelTransform = _label.transform;
        }

        /// <summary>
        /// Resets the scale cache together with the transform, so the next distance check compares
        /// against the real scale.
        /// </summary>
        public void Setup(MindMapColors colors)
        {
            Alpha = 1;
            _mindMapColors = colors;
           _labelTransform.localScale=Vector3.one;
            _lastLabelScale = 1;
            Refresh();
        }

        public override void Refresh()
        {
            _label.color = TextColor;
            _label.text = BuildLabelText();
            // Forcing the mesh update makes TextMeshPro regenerate now, so the size fitter and
            // scroller measure the new text rather than the previous one.
            _label.ForceMeshUpdate();
            _sizeFitter.RestrictWithMaxScale = !IsTextStatic;
            _sizeFitter.UpdateScale();

            if (!IsTextStatic)
            {
                Scroller.Refresh();
                Scroller.ResetPosition();
            }
        }

        public override void OnPositionUpdated()
        {
            // Nothing to do here
        }

        /// <summary>
        /// Dropping highlights and the static flag lets a pooled label start plain for its next
        /// node.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _highlights.Clear();
            IsTextStatic = false;
        }

        public void RemoveAllEffects()
        {
            _highlights.Clear();
        }

        public void AddSelectedTextEffect(int fromIndex, int toIndex)
        {
            HighlightData highlightData = new HighlightData
            {
                FromIndex = fromIndex,
                ToIndex = toIndex,
                Color = _mindMapColors.LabelTextSelectedHighlight
            };
            _highlights.Add(highlightData);
        }

        public void AddFindResultTextEffect(int fromIndex, int toIndex)
        {
            HighlightData highlightData = new HighlightData
            {
                FromIndex = fromIndex,
                ToIndex = toIndex,
                Color = _mindMapColors.LabelTextFindResultHighlight
            };
            _highlights.Add(highlightData);
        }

        public virtual void AdjustToCamera(Transform cameraTransform)
        {
            Vector3 delta = CachedTransform.position - cameraTransform.position;
            Quaternion result = Quaternion.LookRotation(delta);
            Vector3 euler = result.eulerAngles;
            euler.z = 0;
            CachedTransform.rotation = Quaternion.Euler(euler);

            // Calculate final scale for the label based on its relation with camera
            ScaleLabelBasedOnDistanceToCamera(delta.sqrMagnitude);
        }

        /// <summary>
        /// Example with defaults 0.6 and 50: a squared distance of 25 gives t 0.5 and scale 0.8; 50
        /// or more gives 1; 0 gives 0.6.
        /// </summary>
        protected void ScaleLabelBasedOnDistanceToCamera(float sqrDistanceToCamera)
        {
            float scaleMultiplier = Mathf.Lerp(_minScaleMultiplier, 1.0f,
                Mathf.Clamp01(sqrDistanceToCamera / _startScalingAtDistanceSqr));
            if (Mathf.Abs(_lastLabelScale - scaleMultiplier) > 0.01f)
            {
                _labelTransform.localScale = Vector3.one * scaleMultiplier;
                _lastLabelScale = scaleMultiplier;
            }
        }

        /// <summary>
        /// Mark tags are only produced for static labels; scrolling labels always show the raw node
        /// text, even with highlights queued.
        /// </summary>
        private string BuildLabelText()
        {
            if (_highlights.Count == 0 || !IsTextStatic)
            {
                return NodeCore.Node.Text;
            }

            // Capacity is only an estimate per highlight; StringBuilder grows if the tags turn out
            // longer.
            int totalTextLength = NodeCore.Node.Text.Length +
                                  _highlights.Count * (HighlightOpenTagFormat.Length + 5 + HighlightCloseTag.Length);
            StringBuilder resultTextBuilder =
                new StringBuilder(NodeCore.Node.Text, totalTextLength);

            _highlights.Sort(
                (HighlightData lhs, HighlightData rhs) => lhs.FromIndex.CompareTo(rhs.FromIndex));

            HighlightData[] highlightDatas = _highlights.ToArray();
            for (int i = 0; i < highlightDatas.Length; i++)
            {
                HighlightData highlightData = highlightDatas[i];
                string openTag =
                    string.Format(HighlightOpenTagFormat, highlightData.Color.ToHexString());
                // The close tag goes in before the open tag, so FromIndex, which lies at or before
                // ToIndex, still points at the same character. Example: "abcdef" with range 1..3
                // becomes "abc</mark>def", then "a<mark=#..>bc</mark>def".
                if (highlightData.ToIndex >= resultTextBuilder.Length)
                {
                    resultTextBuilder.Append(HighlightCloseTag);
                }
                else
                {
                    resultTextBuilder.Insert(highlightData.ToIndex, HighlightCloseTag);
                }

                resultTextBuilder.Insert(highlightData.FromIndex, openTag);

                // Later highlights start at or after this one's FromIndex, so every later index
                // moves by the open tag length, and those at or past this ToIndex also move by the
                // seven-character close tag.
                for (int j = i + 1; j < highlightDatas.Length; j++)
                {
                    HighlightData hd = highlightDatas[j];
                    if (hd.FromIndex >= highlightData.ToIndex)
                    {
                        hd.FromIndex += HighlightCloseTag.Length;
                    }

                    hd.FromIndex += openTag.Length;
                    if (hd.ToIndex >= highlightData.ToIndex)
                    {
                        hd.ToIndex += HighlightCloseTag.Length;
                    }

                    hd.ToIndex += openTag.Length;
                    highlightDatas[j] = hd;
                }
            }

            return resultTextBuilder.ToString();
        }
    }
}
