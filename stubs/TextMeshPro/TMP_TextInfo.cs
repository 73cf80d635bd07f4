// Stand-in for TextMesh Pro's text info (TMPro.TMP_TextInfo and its character, line and mesh entries).
using UnityEngine;

namespace TMPro
{
    [System.Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        None = 0x0,
        Vertices = 0x1,
        Uv0 = 0x2,
        Uv2 = 0x4,
        Uv4 = 0x8,
        Colors32 = 0x10,
        All = 0xFF
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int stringLength;
        public int lineNumber;
        public int pageNumber;
        public int vertexIndex;
        public int materialReferenceIndex;
        public bool isVisible;
        public float pointSize;
        public float origin;
        public float xAdvance;
        public float ascender;
        public float baseLine;
        public float descender;
        public Vector3 topLeft;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
        public Color32 color;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float length;
        public float lineHeight;
        public float ascender;
        public float baseline;
        public float descender;
        public float width;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
        public Vector2[] uvs0;
        public Vector2[] uvs2;
        public Color32[] colors32;
        public int[] triangles;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spaceCount;
        public int wordCount;
        public int lineCount;
        /// <summary>
        /// Fixed at one page and one material in this stub, whatever the text; TextMesh Pro counts
        /// them during layout.
        /// </summary>
        public int pageCount = 1;
        public int materialCount = 1;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];

        public TMP_TextInfo()
        {
        }

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }
    }
}
