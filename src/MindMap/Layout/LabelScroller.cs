/*
 * Scrolls a TextMeshPro label's text leftwards, marquee-style, when it is wider than its
 * container, by moving glyph vertices in the mesh rather than moving a transform. _carretPosition
 * tracks the x of the text's left edge: Refresh sets it from the preferred width, Scroll moves it
 * by speed times deltaTime until the right edge has come inside the container, and ResetPosition
 * puts it back on the container's left edge. Every shift also recomputes each glyph's alpha, so
 * glyphs fade out at the container edges and follow the NodeLabel's Alpha.
 */
using Scripts.MindMap.Data;
using TMPro;
using UnityEngine;


namespace Scripts.MindMap.Layout
{
    [RequireComponent(typeof(NodeLabel))]
    public class LabelScroller : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _textToScroll;
        [SerializeField]
        private float _containerWidth;

        [SerializeField]
        private float _speedUnitsPerSecond;

        private NodeLabel _nodeLabel;

        private bool _isTextInvisible = false;
        private float _carretPosition;

        protected void Awake()
        {
            _nodeLabel = GetComponent<NodeLabel>();
        }

        public void Refresh()
        {
            // Takes the text as centered on x 0, so its left edge lies at minus half the preferred
            // width; a width of 300 gives -150. Later shifts are relative to the mesh's current
            // vertices, so this value must match where the glyphs really are.
            _carretPosition = -_textToScroll.preferredWidth/2;
        }

        public void ResetPosition()
        {
            if (IsStaticLabel(_textToScroll.preferredWidth) || IsTextInvisible)
            {
                return;
            }

            // Shifting by the gap between the container's left edge and the caret puts the text's
            // left edge exactly on ContainerLeftX; for a container 200 wide and a caret at -250
            // the shift is +150.
            float shift = ContainerLeftX - _carretPosition;
            ShiftCharacters(shift);
            _carretPosition = ContainerLeftX;
        }

        private float ContainerLeftX
        {
            get
            {
                return -_containerWidth/2;
            }
        }

        private float ContainerRightX
        {
            get
            {
                return _containerWidth / 2;
            }
        }

        /// <summary>
        /// Returns true only when the text moved this frame. It returns false when the label is
        /// static, fits its container, has faded out, or its right edge has already come inside the
        /// container.
        /// </summary>
        public bool Scroll(float deltaTime)
        {
            float textWidth = _textToScroll.preferredWidth;

            if (IsStaticLabel(textWidth) || IsTextInvisible)
            {
                return false;
            }

            // For text 300 wide in a container 200 wide, the caret starts at -150 and the text
            // stops once the caret is below -200, which puts the right edge inside 100.
            bool isAtEnd = ShouldPlaceAtStart(_carretPosition, textWidth, ContainerRightX);
            if (isAtEnd)
            {
                return false;
            }

            float shift = -_speedUnitsPerSecond * deltaTime;
            ShiftCharacters(shift);
            _carretPosition += shift;

            // Records invisibility after the shift. IsTextInvisible also checks the current Alpha,
            // so scrolling resumes once the label fades back in.
            _isTextInvisible = System.Math.Abs(_nodeLabel.Alpha)  < Mathf.Epsilon;

            return true;
        }

        /// <summary>
        /// Moves the four vertices of every visible glyph by charShift and rewrites their alpha.
        /// Positions and colors then go to the mesh in one UpdateVertexData call.
        /// </summary>
        private void ShiftCharacters(float charShift)
        {
            var lastCharInfo = new TMP_CharacterInfo();
            lastCharInfo.vertexIndex = -1;

            for (int i = 0; i < _textToScroll.textInfo.characterCount; i++)
            {
                TMP_CharacterInfo charInfo = _textToScroll.textInfo.characterInfo[i];
                // Skips characters that have no quad, such as spaces, and any character whose
                // vertexIndex equals the previous one's, so no quad is shifted twice.
                if (!charInfo.isVisible || charInfo.vertexIndex == lastCharInfo.vertexIndex)
                {
                    continue;
                }
                
                int vertexIndex = charInfo.vertexIndex;
                Vector3[] vertices = _textToScroll.textInfo.meshInfo[charInfo.materialReferenceIndex].vertices;
                Color32[] vertexColors = _textToScroll.textInfo.meshInfo[charInfo.materialReferenceIndex].colors32;

                vertices[vertexIndex].x += charShift;
                vertices[vertexIndex + 1].x += charShift;
                vertices[vertexIndex + 2].x += charShift;
                vertices[vertexIndex + 3].x += charShift;

                // In a TextMeshPro glyph quad, vertex 0 is the bottom-left corner and vertex 2 the
                // top-right, so their difference is the glyph width.
                float leftBottomX = vertices[vertexIndex].x;
                float rightTopX = vertices[vertexIndex + 2].x;
                float charWidth = rightTopX - leftBottomX;

                // The first and last characters get no padding and fade only while crossing the
                // edge; inner characters start fading one glyph width sooner.
                float startPadding = charInfo.index == 0 ? 0 : charWidth;
                float endPadding = charInfo.index == _textToScroll.textInfo.characterCount - 1 ? 0 : charWidth;

                // startAlpha falls linearly from 1 to 0 over one glyph width near the left edge.
                // With the edge at -100, a width of 10 and padding 10, a glyph at -95 gets 1 - (5
                // + 10)/10 clamped, which is 0.5, and a glyph at -90 gets 1.
                float startAlpha = 1f - Mathf.Clamp01((ContainerLeftX - leftBottomX + startPadding)/charWidth);
                // Mirrors this at the right edge. With the edge at 100, a width of 10 and padding
                // 10, a glyph at 85 gets (100 - 85 - 10)/10 = 0.5.
                float endAlpha = Mathf.Clamp01((ContainerRightX - leftBottomX - endPadding) / charWidth);
                
                byte alpha = (byte) (_nodeLabel.Alpha * startAlpha * endAlpha * 255);
                vertexColors[vertexIndex].a = alpha;
                vertexColors[vertexIndex + 1].a = alpha;
                vertexColors[vertexIndex + 2].a = alpha;
                vertexColors[vertexIndex + 3].a = alpha;

                lastCharInfo = charInfo;
            }
            _textToScroll.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices | TMP_VertexDataUpdateFlags.Colors32);
        }

        private bool IsTextInvisible
        {
            get
            {
                // Both conditions must hold: the last Scroll found the label transparent, and
                // Alpha is still near zero.
                return _isTextInvisible && _nodeLabel.Alpha < Mathf.Epsilon;
            }
        }

        private static bool ShouldPlaceAtStart(float textX, float textWidth, float containerX)
        {
            return textX + textWidth < containerX;
        }

        private bool IsStaticLabel(float textWidth)
        {
            // A label also counts as static when its text is narrower than the container, so short
            // text never scrolls.
            return _nodeLabel.IsTextStatic || textWidth < _containerWidth;
        }
    }
}
