/*
 * Scrolls a label's text upward inside a window of ContainerHeight by moving the glyph vertices of
 * the TextMeshPro mesh, fading glyphs near the window's top and bottom edges. Refresh must run
 * first: it sets the caret to the top of the text. ResetPosition then moves the text so the caret
 * sits at the window top and sets the window edges. Each Scroll call lifts the text by speed times
 * time until its bottom rises past the window bottom. Static labels and labels shorter than the
 * window never move.
 */
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    [RequireComponent(typeof(NodeLabel))]
    public class VerticalLabelScroller : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _textToScroll;

        public float ContainerHeight;
        [SerializeField]
        private float _speedUnitsPerSecond;

        private NodeLabel _nodeLabel;
        private bool _isTextInvisible = false;

        /// <summary>
        /// Tracked y of the text's top edge, starting from the text centered on zero and moved
        /// along with every vertex shift.
        /// </summary>
        private float _carretPosition;
        private float _containerTopY;
        private float _containerBottomY;

        protected void Awake()
        {
            _nodeLabel = GetComponent<NodeLabel>();
        }

        public void Refresh()
        {
            _carretPosition = _textToScroll.preferredHeight / 2f;
        }

        public void ResetPosition()
        {
            if (IsStaticLabel || IsTextInvisible)
            {
                return;
            }

            _containerTopY = ContainerHeight / 2f;
            _containerBottomY = -ContainerHeight / 2f;
            
            float offset = _containerTopY - _carretPosition;
            ShiftCharacters(offset);
            _carretPosition = _containerTopY;
        }
        
        /// <summary>
        /// Returns true if trying to scroll and false otherwise.
        /// </summary>
        public bool Scroll(float deltaTime)
        {
            float textHeight = _textToScroll.preferredHeight;
            if (IsStaticLabel || IsTextInvisible)
            {
                return false;
            }

            // Stops once the text's bottom (caret minus height) is above the window bottom. E.g.
            // with window height 2 the bottom is -1, and text 5 high with its caret at 4.5 has its
            // bottom at -0.5, so Scroll returns false.
            bool shouldStart = ShouldPlaceAtStart(_carretPosition, textHeight, _containerBottomY);
            if (shouldStart)
            {
                return false;
            }

            float offset = _speedUnitsPerSecond * deltaTime;
            ShiftCharacters(offset);
            _carretPosition += offset;
            // Invisibility is recorded from the label's alpha after each step; IsTextInvisible
            // also rechecks the live alpha, so a label that becomes visible again resumes
            // scrolling.
            _isTextInvisible = System.Math.Abs(_nodeLabel.Alpha) < Mathf.Epsilon;
            return true;
        }

        /// <summary>
        /// Moves each visible glyph's four vertices by charShift and rewrites their alpha. A glyph
        /// sharing the previous glyph's vertexIndex is skipped, so no quad is shifted twice. Each
        /// line's top and height come from its first visible glyph after the shift, and every glyph
        /// on that line fades by them.
        /// </summary>
        private void ShiftCharacters(float charShift)
        {
            TMP_CharacterInfo lastChar;
            lastChar = new TMP_CharacterInfo();
            lastChar.vertexIndex = -1;
            int lastIndex = -1;
            float lastCharHeight = -1;
            float lineTopY = 0;

            for (int i = 0; i < _textToScroll.textInfo.characterCount; i++)
            {
                TMP_CharacterInfo characterInfo = _textToScroll.textInfo.characterInfo[i];
                if (!characterInfo.isVisible || characterInfo.vertexIndex == lastChar.vertexIndex)
                {
                    continue;                    
                }

                int index = characterInfo.vertexIndex;

                Vector3[] vertices = _textToScroll.textInfo.meshInfo[characterInfo.materialReferenceIndex].vertices;
                Color32[] colors = _textToScroll.textInfo.meshInfo[characterInfo.materialReferenceIndex].colors32;
                

                vertices[index].y += charShift;
                vertices[index + 1].y += charShift;
                vertices[index + 2].y += charShift;
                vertices[index + 3].y += charShift;

                if (characterInfo.lineNumber != lastIndex)
                {
                    lastIndex = characterInfo.lineNumber;
                    // Vertex 0 lies below vertex 1 in TMP's quad order, so this height is
                    // negative, which flips the signs in the fade ratios below.
                    var lineBottomY = vertices[index].y;
                    lineTopY = vertices[index + 1].y;
                    lastCharHeight = lineBottomY - lineTopY;
                }

                int upThreshold = 0;
                int downThreshold = 0;

                // E.g. with a line height of 1 (stored as -1), a window top of 1 and a line top of
                // 1.5, topAlpha is 1 - 0.5 = 0.5. With a window bottom of -1 and a line top of
                // -0.5, bottomAlpha is 0.5. Lines well inside the window get 1 for both.
                float topAlpha = 1f - Mathf.Clamp01((_containerTopY - lineTopY + upThreshold) / lastCharHeight);
                float bottomAlpha = Mathf.Clamp01((_containerBottomY - lineTopY - downThreshold) / lastCharHeight);
                // The label's own alpha is multiplied by both edge fades and scaled to the 0 to
                // 255 byte range.
                byte textAlpha = (byte) (_nodeLabel.Alpha * topAlpha * bottomAlpha * 255);
                colors[index].a = textAlpha;
                colors[index + 1].a = textAlpha;
                colors[index + 2].a = textAlpha;
                colors[index + 3].a = textAlpha;

                lastChar = characterInfo;
            }

            _textToScroll.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices | TMP_VertexDataUpdateFlags.Colors32);
        }

        private bool IsTextInvisible
        {
            get { return _isTextInvisible && _nodeLabel.Alpha < Mathf.Epsilon; }
        }

        private static bool ShouldPlaceAtStart(float textY, float textHeight, float containerY)
        {
            return textY - textHeight > containerY;
        }

        /// <summary>
        /// True when the label is flagged static or the whole text fits in the window, so there is
        /// nothing to scroll.
        /// </summary>
        public bool IsStaticLabel
        {
            get { return _nodeLabel.IsTextStatic || _textToScroll.preferredHeight < ContainerHeight; }
        }
    }
}
