/*
 * Scrolls a TextMeshPro label horizontally by shifting the x of its mesh vertices instead of
 * moving its transform, and fades characters as they cross the left and right edges of
 * _scrollBoundsRectTransform. Positions are in the label's local x, with the bounds taken as
 * centered on 0. Init must run first because it measures the bounds and the text. _carretPosition
 * then tracks the text's left edge through ResetTextPosition and Scroll, and IsScrollingEnded
 * turns true once the text's right edge is inside the right bound.
 */
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class TextMeshProUGUIMeshScroller : MonoBehaviour, IScroller
    {
        [SerializeField,
         Tooltip("Unity units per second.")]
        private float _speed;

        [SerializeField] 
        private TextMeshProUGUI _label;
        [SerializeField]
        private RectTransform _scrollBoundsRectTransform;

        private float _containerWidth;
        private float _carretPosition;
        private float _textWidth;
        private float _containerLeftX;
        private float _containerRightX;

        #region IScroller
        
        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public bool ShouldScroll => _label.preferredWidth > _scrollBoundsRectTransform.GetSize().x;

        public bool IsScrollingEnded { get; private set; }

        public void Init()
        {
            _containerWidth = _scrollBoundsRectTransform.GetSize().x;
            _containerLeftX = -_containerWidth / 2f;
            _containerRightX = _containerWidth / 2f;
            // Forces the mesh to be built now, so textInfo and preferredWidth are current for the
            // measurements and the vertex edits.
            _label.ForceMeshUpdate();
            _textWidth = _label.preferredWidth;
            
            ResetCarretPosition();
        }

        /// <summary>
        /// Picks the starting left edge of the text from the label's alignment. Example with bounds
        /// 200 and text 300: centered gives -150, left-aligned gives -100, and other alignments
        /// give 100 - 300 = -200.
        /// </summary>
        private void ResetCarretPosition()
        {
            switch (_label.alignment)
            {
                case TextAlignmentOptions.Center:
                    _carretPosition = -_label.preferredWidth / 2f;
                    break;
                case TextAlignmentOptions.Left:
                case TextAlignmentOptions.TopLeft:
                case TextAlignmentOptions.BottomLeft:
                    _carretPosition = -_scrollBoundsRectTransform.GetSize().x / 2f;
                    break;
                default:
                    _carretPosition = -_label.preferredWidth + _scrollBoundsRectTransform.GetSize().x / 2f;
                    break;
            }
        }

        /// <summary>
        /// Shifts the text so its left edge sits on the left bound; e.g. going from -150 to a left
        /// bound of -100 is a shift of +50. Text that fits is marked ended by ShiftCharacters right
        /// away.
        /// </summary>
        public void ResetTextPosition()
        {
            IsScrollingEnded = false;
            
            var charShift = _containerLeftX - _carretPosition;
            _carretPosition = _containerLeftX;
            
            ShiftCharacters(charShift);
        }

        /// <summary>
        /// The caret is moved after ShiftCharacters, so the end check inside it sees the position
        /// from before this step.
        /// </summary>
        public void Scroll(float timeDelta)
        {
            var charShift = -_speed * timeDelta;
            ShiftCharacters(charShift);
            _carretPosition += charShift;
        }
        #endregion

        private void ShiftCharacters(float charShift)
        {
            // Starting at vertexIndex -1 keeps the first visible character from being skipped as a
            // repeat.
            TMP_CharacterInfo lastCharacter = new TMP_CharacterInfo();
            lastCharacter.vertexIndex = -1;
        
            TMP_TextInfo textInfo = _label.textInfo;
            int characterCount = textInfo.characterCount;

            for (int i = 0; i < characterCount; i++)
            {
                TMP_CharacterInfo characterInfo = textInfo.characterInfo[i];

                // Skips invisible characters and any character that shares the previous one's
                // vertex index, so that quad is not shifted twice in a row.
                if (!characterInfo.isVisible || characterInfo.vertexIndex == lastCharacter.vertexIndex)
                    continue;

                int vertexIndex = characterInfo.vertexIndex;

                Vector3[] sourceVertices = textInfo.meshInfo[characterInfo.materialReferenceIndex].vertices;
                Color32[] vertexColors = textInfo.meshInfo[characterInfo.materialReferenceIndex].colors32;

                // Each character quad has four vertices starting at vertexIndex; all four are
                // shifted so the glyph moves as a whole.
                sourceVertices[vertexIndex + 0].x += charShift;
                sourceVertices[vertexIndex + 1].x += charShift;
                sourceVertices[vertexIndex + 2].x += charShift;
                sourceVertices[vertexIndex + 3].x += charShift;

                // fade closer to boundaries
                var leftPositionBL = sourceVertices[vertexIndex + 0].x;
                // Vertex 0 is bottom-left and vertex 2 top-right in TextMeshPro's quad order, so
                // their difference is the glyph width.
                var rightPositionBL = sourceVertices[vertexIndex + 2].x;
                var charBoundWitdh = rightPositionBL - leftPositionBL;
                var leftOffset = 0f;
                // Characters other than the last fade as their right edge nears the right bound;
                // the last one fades as its left edge does.
                var rightOffset = characterInfo.index == textInfo.characterCount - 1 ? 0f : charBoundWitdh;

                // Example: width 10, left bound -100, glyph left edge at -105 gives 1 - 0.5 = 0.5
                // alpha; at -100 or further right the alpha is 1.
                var fadeLeftAlpha = 1f - Mathf.Clamp01(
                                        (_containerLeftX - leftPositionBL + leftOffset) / charBoundWitdh);
                // Example: right bound 100, width 10, offset 10, glyph left edge at 85 gives (100
                // - 85 - 10) / 10 = 0.5; at 90 the alpha is 0, when the glyph's right edge meets
                // the bound.
                var fadeRightAlpha = Mathf.Clamp01((_containerRightX - leftPositionBL - rightOffset)/ charBoundWitdh);

                // Combines both fades with the label's own alpha, scaled to a byte.
                var fadeAlpha = (byte)(_label.alpha * fadeLeftAlpha * fadeRightAlpha * 255);

                vertexColors[vertexIndex + 0].a = fadeAlpha;
                vertexColors[vertexIndex + 1].a = fadeAlpha;
                vertexColors[vertexIndex + 2].a = fadeAlpha;
                vertexColors[vertexIndex + 3].a = fadeAlpha;

                lastCharacter = characterInfo;
            }

            // Pushes the edited vertex positions and colors to the mesh; until this call the
            // in-place edits are not shown.
            _label.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices | TMP_VertexDataUpdateFlags.Colors32);

            if (_carretPosition + _textWidth < _containerRightX)
                IsScrollingEnded = true;
        }
    }
}
