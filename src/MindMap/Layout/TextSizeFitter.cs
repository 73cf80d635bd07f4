using TMPro;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    /// <summary>
    /// Scales a unit-sized target, such as a label's background, to the text's preferred size
    /// plus padding, never below the minimum scale and, while restricted, never above the maximum.
    /// </summary>
    public class TextSizeFitter : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _text;
        [SerializeField]
        private Transform _target;
        [SerializeField]
        private Vector2 _padding;
        [SerializeField]
        private Vector2 _minScale = Vector2.one;
        [SerializeField]
        private Vector2 _maxScale = Vector2.one;

        public bool RestrictWithMaxScale { get; set; }

        /// <summary>
        /// Reads the text's preferred size, so the text must be up to date first.
        /// </summary>
        public void UpdateScale()
        {
            Vector2 scale = new Vector2(_text.preferredWidth, _text.preferredHeight) + _padding;
            scale = Vector2.Max(scale, _minScale);
            if (RestrictWithMaxScale)
            {
                scale = Vector2.Min(scale, _maxScale);
            }

            Vector3 localScale = _target.localScale;
            _target.localScale = new Vector3(scale.x, scale.y, localScale.z);
        }
    }
}
