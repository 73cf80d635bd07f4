// Stand-in for TextMesh Pro's text components (TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_SubMesh): text state and a plain layout estimate.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        TopJustified = 264,
        Left = 513,
        Center = 514,
        Right = 516,
        Justified = 520,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028,
        BottomJustified = 1032,
        BaselineLeft = 2049,
        Baseline = 2050,
        BaselineRight = 2052,
        MidlineLeft = 4097,
        Midline = 4098,
        MidlineRight = 4100,
        CaplineLeft = 8193,
        Capline = 8194,
        CaplineRight = 8196
    }

    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5,
        Linked = 6
    }

    /// <summary>
    /// There are no fonts here: every character is estimated as half the font size wide, a line as 1.2 times the font
    /// size high (ascender 0.8, descender -0.2 of it). Lines break at '\n' and, with word wrapping, at the rect's width.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        private const float CharacterWidthFactor = 0.5f;
        private const float LineHeightFactor = 1.2f;
        private const float AscenderFactor = 0.8f;
        private const float DescenderFactor = -0.2f;

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected float m_fontSizeMin = 18;
        [SerializeField] protected float m_fontSizeMax = 72;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_isRightToLeft;
        [SerializeField] protected Vector4 m_margin = Vector4.zero;

        private TMP_TextInfo _textInfo;
        private Mesh _mesh;
        private Bounds _textBounds;
        private bool _isDirty = true;
        private Rect _generatedRect;

        private struct Glyph
        {
            public char Character;
            public int StringIndex;
        }

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value)
                {
                    return;
                }
                m_text = value ?? string.Empty;
                SetVerticesDirty();
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                var newColor = color;
                newColor.a = value;
                color = newColor;
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; SetVerticesDirty(); }
        }

        public float fontSizeMin
        {
            get { return m_fontSizeMin; }
            set { m_fontSizeMin = value; }
        }

        public float fontSizeMax
        {
            get { return m_fontSizeMax; }
            set { m_fontSizeMax = value; }
        }

        public bool enableAutoSizing
        {
            get { return m_enableAutoSizing; }
            // Auto sizing is stored but never applied in this stub: layout always uses fontSize,
            // whereas TextMesh Pro, with auto sizing on, fits the size between fontSizeMin and
            // fontSizeMax.
            set { m_enableAutoSizing = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; SetVerticesDirty(); }
        }

        public TextOverflowModes overflowMode
        {
            get { return m_overflowMode; }
            // The mode is stored, but the layout here ignores it, so text is never truncated,
            // ellipsized or paged as TextMesh Pro does.
            set { m_overflowMode = value; SetVerticesDirty(); }
        }

        public bool enableWordWrapping
        {
            get { return m_enableWordWrapping; }
            set { m_enableWordWrapping = value; SetVerticesDirty(); }
        }

        public bool richText
        {
            get { return m_isRichText; }
            set { m_isRichText = value; SetVerticesDirty(); }
        }

        public bool isRightToLeftText
        {
            get { return m_isRightToLeft; }
            // Stored only: characters are still laid out left to right in this stub.
            set { m_isRightToLeft = value; SetVerticesDirty(); }
        }

        /// <summary>Left, top, right, bottom.</summary>
        public Vector4 margin
        {
            get { return m_margin; }
            set { m_margin = value; SetVerticesDirty(); }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                UpdateIfNeeded();
                return _textInfo;
            }
        }

        public Bounds textBounds
        {
            get
            {
                UpdateIfNeeded();
                return _textBounds;
            }
        }

        public virtual Mesh mesh
        {
            get
            {
                UpdateIfNeeded();
                return _mesh;
            }
        }

        public float preferredWidth => GetPreferredValues(m_text, float.PositiveInfinity, float.PositiveInfinity).x;

        public float preferredHeight => GetPreferredValues(m_text, ContentRect().width, float.PositiveInfinity).y;

        public Vector2 GetPreferredValues()
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        public Vector2 GetPreferredValues(string text)
        {
            return new Vector2(GetPreferredValues(text, float.PositiveInfinity, float.PositiveInfinity).x,
                GetPreferredValues(text, ContentRect().width, float.PositiveInfinity).y);
        }

        public Vector2 GetPreferredValues(float width, float height)
        {
            return GetPreferredValues(m_text, width, height);
        }

        /// <summary>The width of the longest line and the height of all lines, wrapped at the given width less the margins.</summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            float wrapWidth = width - m_margin.x - m_margin.z;
            var lines = BreakLines(ParseGlyphs(text ?? string.Empty), wrapWidth);
            float charWidth = m_fontSize * CharacterWidthFactor;
            float longest = 0f;
            foreach (var line in lines)
            {
                longest = Mathf.Max(longest, line.Count * charWidth);
            }
            bool isEmpty = string.IsNullOrEmpty(text);
            float preferredX = isEmpty ? 0f : longest + m_margin.x + m_margin.z;
            float preferredY = isEmpty ? 0f : lines.Count * m_fontSize * LineHeightFactor + m_margin.y + m_margin.w;
            return new Vector2(preferredX, preferredY);
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            this.text = text;
            ForceMeshUpdate();
            return _textInfo;
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // Both arguments are ignored, and the text is regenerated even on an inactive object;
            // TextMesh Pro skips the update there unless ignoreActiveState is true.
            GenerateText();
        }

        public void UpdateVertexData()
        {
            UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        }

        // Pushes the (possibly modified) vertex data of textInfo.meshInfo into the mesh.
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            if (_textInfo == null)
            {
                return;
            }
            // Only the single mesh entry is written, and the Uv4 flag has no effect here; TextMesh
            // Pro updates every mesh entry, one per material.
            var meshInfo = _textInfo.meshInfo[0];
            if ((flags & TMP_VertexDataUpdateFlags.Vertices) != 0)
            {
                _mesh.vertices = meshInfo.vertices;
            }
            if ((flags & TMP_VertexDataUpdateFlags.Uv0) != 0)
            {
                _mesh.uv = meshInfo.uvs0;
            }
            if ((flags & TMP_VertexDataUpdateFlags.Uv2) != 0)
            {
                _mesh.uv2 = meshInfo.uvs2;
            }
            if ((flags & TMP_VertexDataUpdateFlags.Colors32) != 0)
            {
                _mesh.colors32 = meshInfo.colors32;
            }
        }

        /// <summary>
        /// Only flags the text for regeneration on the next access or LateUpdate; without the base
        /// call no canvas rebuild is registered, unlike TextMesh Pro.
        /// </summary>
        public override void SetVerticesDirty()
        {
            _isDirty = true;
        }

        protected override void OnRectTransformDimensionsChange()
        {
            _isDirty = true;
        }

        // The mesh is rebuilt before the frame is drawn when the text or its settings changed.
        private void LateUpdate()
        {
            UpdateIfNeeded();
        }

        private void UpdateIfNeeded()
        {
            if (_isDirty || _textInfo == null || ContentRect() != _generatedRect)
            {
                GenerateText();
            }
        }

        // The rect less the margins; a text without a RectTransform has an empty rect at its origin.
        private Rect ContentRect()
        {
            var rectTransform = transform as RectTransform;
            var rect = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            return Rect.MinMaxRect(rect.xMin + m_margin.x, rect.yMin + m_margin.w, rect.xMax - m_margin.z, rect.yMax - m_margin.y);
        }

        // The characters that are shown: rich text tags (<...>) are left out when rich text is on.
        private List<Glyph> ParseGlyphs(string source)
        {
            var glyphs = new List<Glyph>(source.Length);
            for (int i = 0; i < source.Length; i++)
            {
                // Any <...> with no '<' inside is dropped, whether it is a known tag or not, and
                // tags never change the glyphs; TextMesh Pro removes only tags it recognizes and
                // applies them.
                if (m_isRichText && source[i] == '<')
                {
                    int close = source.IndexOf('>', i + 1);
                    int nextOpen = source.IndexOf('<', i + 1);
                    if (close > i + 1 && (nextOpen < 0 || nextOpen > close))
                    {
                        i = close;
                        continue;
                    }
                }
                glyphs.Add(new Glyph { Character = source[i], StringIndex = i });
            }
            return glyphs;
        }

        // Splits at line feeds and, with word wrapping and a finite width, before a word that would pass the width.
        private List<List<Glyph>> BreakLines(List<Glyph> glyphs, float wrapWidth)
        {
            float charWidth = m_fontSize * CharacterWidthFactor;
            bool wrap = m_enableWordWrapping && wrapWidth > 0f && !float.IsInfinity(wrapWidth) && charWidth > 0f;
            var lines = new List<List<Glyph>>();
            var line = new List<Glyph>();
            lines.Add(line);
            foreach (var glyph in glyphs)
            {
                if (glyph.Character == '\n')
                {
                    line.Add(glyph);
                    line = new List<Glyph>();
                    lines.Add(line);
                    continue;
                }
                if (wrap && !char.IsWhiteSpace(glyph.Character) && (line.Count + 1) * charWidth > wrapWidth + 0.001f && line.Count > 0)
                {
                    // The word moves to the next line; a word longer than the line breaks where it reaches the edge.
                    int lastSpace = line.FindLastIndex(g => char.IsWhiteSpace(g.Character));
                    var next = new List<Glyph>();
                    if (lastSpace >= 0 && lastSpace < line.Count - 1)
                    {
                        next.AddRange(line.GetRange(lastSpace + 1, line.Count - lastSpace - 1));
                        line.RemoveRange(lastSpace + 1, line.Count - lastSpace - 1);
                    }
                    line = next;
                    lines.Add(line);
                }
                line.Add(glyph);
            }
            return lines;
        }

        private void GenerateText()
        {
            _isDirty = false;
            var rect = ContentRect();
            _generatedRect = rect;
            var glyphs = ParseGlyphs(m_text ?? string.Empty);
            var lines = BreakLines(glyphs, rect.width);

            float charWidth = m_fontSize * CharacterWidthFactor;
            float lineHeight = m_fontSize * LineHeightFactor;
            float ascender = m_fontSize * AscenderFactor;
            float descender = m_fontSize * DescenderFactor;
            int horizontal = (int)m_textAlignment & 0xFF;
            int vertical = (int)m_textAlignment & 0xFF00;

            float totalHeight = lines.Count * lineHeight;
            float top;
            // Baseline, midline and capline values take the centered branch here, unlike TextMesh
            // Pro, which places them by those font lines.
            if (vertical == 0x100)
            {
                top = rect.yMax;
            }
            else if (vertical == 0x400)
            {
                top = rect.yMin + totalHeight;
            }
            else
            {
                top = rect.center.y + totalHeight / 2f;
            }

            var info = _textInfo ?? new TMP_TextInfo(this);
            info.characterCount = glyphs.Count;
            info.lineCount = lines.Count;
            info.spaceCount = glyphs.FindAll(g => g.Character == ' ').Count;
            info.wordCount = (m_text ?? string.Empty).Split(new[] { ' ', '\n', '\t' }, System.StringSplitOptions.RemoveEmptyEntries).Length;
            info.characterInfo = new TMP_CharacterInfo[glyphs.Count + 1];
            info.lineInfo = new TMP_LineInfo[lines.Count];

            int visibleCount = glyphs.FindAll(g => !char.IsWhiteSpace(g.Character)).Count;
            var vertices = new Vector3[visibleCount * 4];
            var colors = new Color32[visibleCount * 4];
            var uvs0 = new Vector2[visibleCount * 4];
            var uvs2 = new Vector2[visibleCount * 4];
            var triangles = new int[visibleCount * 6];
            Color32 vertexColor = color;

            var boundsMin = new Vector2(float.MaxValue, float.MaxValue);
            var boundsMax = new Vector2(float.MinValue, float.MinValue);
            int characterIndex = 0;
            int visibleIndex = 0;
            float x = rect.xMin;
            float baseline = top - ascender;
            for (int lineNumber = 0; lineNumber < lines.Count; lineNumber++)
            {
                var line = lines[lineNumber];
                float lineWidth = line.Count * charWidth;
                baseline = top - lineNumber * lineHeight - ascender;
                // Justified values (bit 8) fall through to the left edge; this stub never
                // stretches a line to the width as TextMesh Pro does.
                if ((horizontal & 2) != 0)
                {
                    x = rect.center.x - lineWidth / 2f;
                }
                else if ((horizontal & 4) != 0)
                {
                    x = rect.xMax - lineWidth;
                }
                else
                {
                    x = rect.xMin;
                }
                int lineVisible = 0;
                info.lineInfo[lineNumber] = new TMP_LineInfo
                {
                    firstCharacterIndex = characterIndex,
                    lastCharacterIndex = characterIndex + line.Count - 1,
                    characterCount = line.Count,
                    length = lineWidth,
                    width = rect.width,
                    lineHeight = lineHeight,
                    ascender = baseline + ascender,
                    baseline = baseline,
                    descender = baseline + descender
                };
                foreach (var glyph in line)
                {
                    bool isVisible = !char.IsWhiteSpace(glyph.Character);
                    var character = new TMP_CharacterInfo
                    {
                        character = glyph.Character,
                        index = characterIndex,
                        stringLength = 1,
                        lineNumber = lineNumber,
                        vertexIndex = visibleIndex * 4,
                        materialReferenceIndex = 0,
                        isVisible = isVisible,
                        pointSize = m_fontSize,
                        origin = x,
                        xAdvance = x + charWidth,
                        ascender = baseline + ascender,
                        baseLine = baseline,
                        descender = baseline + descender,
                        bottomLeft = new Vector3(x, baseline + descender, 0f),
                        topLeft = new Vector3(x, baseline + ascender, 0f),
                        topRight = new Vector3(x + charWidth, baseline + ascender, 0f),
                        bottomRight = new Vector3(x + charWidth, baseline + descender, 0f),
                        color = vertexColor
                    };
                    if (isVisible)
                    {
                        int v = visibleIndex * 4;
                        vertices[v] = character.bottomLeft;
                        vertices[v + 1] = character.topLeft;
                        vertices[v + 2] = character.topRight;
                        vertices[v + 3] = character.bottomRight;
                        // Each quad maps the whole unit square in UV0 and leaves UV2 at zero, not
                        // the font atlas coordinates and extra data TextMesh Pro writes.
                        uvs0[v + 1] = new Vector2(0f, 1f);
                        uvs0[v + 2] = new Vector2(1f, 1f);
                        uvs0[v + 3] = new Vector2(1f, 0f);
                        for (int i = 0; i < 4; i++)
                        {
                            colors[v + i] = vertexColor;
                        }
                        int t = visibleIndex * 6;
                        triangles[t] = v;
                        triangles[t + 1] = v + 1;
                        triangles[t + 2] = v + 2;
                        triangles[t + 3] = v + 2;
                        triangles[t + 4] = v + 3;
                        triangles[t + 5] = v;
                        boundsMin = Vector2.Min(boundsMin, character.bottomLeft);
                        boundsMax = Vector2.Max(boundsMax, character.topRight);
                        visibleIndex++;
                        lineVisible++;
                    }
                    info.characterInfo[characterIndex] = character;
                    characterIndex++;
                    x += charWidth;
                }
                info.lineInfo[lineNumber].visibleCharacterCount = lineVisible;
            }
            // One more entry past the last character, where a caret at the end of the text stands.
            info.characterInfo[characterIndex] = new TMP_CharacterInfo
            {
                index = characterIndex,
                lineNumber = lines.Count - 1,
                vertexIndex = visibleIndex * 4,
                pointSize = m_fontSize,
                origin = x,
                xAdvance = x,
                ascender = baseline + ascender,
                baseLine = baseline,
                descender = baseline + descender
            };

            if (_mesh == null)
            {
                _mesh = new Mesh();
            }
            // There is always one mesh entry; TextMesh Pro adds one per material or sub-mesh in
            // use.
            info.meshInfo = new[]
            {
                new TMP_MeshInfo
                {
                    mesh = _mesh,
                    vertexCount = vertices.Length,
                    vertices = vertices,
                    uvs0 = uvs0,
                    uvs2 = uvs2,
                    colors32 = colors,
                    triangles = triangles
                }
            };
            _textInfo = info;
            _textBounds = visibleCount == 0
                ? new Bounds(new Vector3(rect.center.x, rect.center.y, 0f), Vector3.zero)
                : new Bounds((Vector3)((boundsMin + boundsMax) / 2f), (Vector3)(boundsMax - boundsMin));

            _mesh.triangles = new int[0];
            _mesh.vertices = vertices;
            _mesh.uv = uvs0;
            _mesh.uv2 = uvs2;
            _mesh.colors32 = colors;
            _mesh.triangles = triangles;
            OnMeshGenerated(_mesh);
        }

        protected virtual void OnMeshGenerated(Mesh generatedMesh)
        {
        }
    }

    /// <summary>
    /// Nothing is added here, so the generated mesh is never handed to the CanvasRenderer, as it is
    /// in TextMesh Pro's UI text.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class TextMeshPro : TMP_Text
    {
        // The 3D text draws through its MeshFilter.
        protected override void OnMeshGenerated(Mesh generatedMesh)
        {
            var meshFilter = GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                meshFilter.sharedMesh = generatedMesh;
            }
        }
    }

    public class TMP_SubMesh : MonoBehaviour
    {
        /// <summary>
        /// Nothing in this stub creates or fills sub-meshes; TextMesh Pro uses them for extra fonts
        /// and materials.
        /// </summary>
        public Mesh mesh { get; set; }
    }
}
