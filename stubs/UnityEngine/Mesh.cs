// Stand-in for the Unity engine's Mesh and MeshFilter: vertex data and bounds (stubs/UnityEngine, rendering).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Vector2[] _uv2 = new Vector2[0];
        private Color[] _colors = new Color[0];
        private int[] _triangles = new int[0];

        public Mesh()
        {
        }

        public Bounds bounds { get; set; }

        public int vertexCount
        {
            get { return _vertices.Length; }
        }

        // As Unity: the getters hand out copies.
        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = PerVertex(value); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = PerVertex(value); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])_uv2.Clone(); }
            set { _uv2 = PerVertex(value); }
        }

        public Color[] colors
        {
            get { return (Color[])_colors.Clone(); }
            set { _colors = PerVertex(value); }
        }

        public Color32[] colors32
        {
            get
            {
                Color32[] result = new Color32[_colors.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = _colors[i];
                }
                return result;
            }
            set
            {
                Color[] converted = null;
                if (value != null)
                {
                    converted = new Color[value.Length];
                    for (int i = 0; i < value.Length; i++)
                    {
                        converted[i] = value[i];
                    }
                }
                colors = converted;
            }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set
            {
                int[] triangles = value ?? new int[0];
                if (triangles.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int index in triangles)
                {
                    if (index < 0 || index >= _vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                _triangles = (int[])triangles.Clone();
                RecalculateBounds();
            }
        }

        // An array of another length than the vertices is refused, as Unity does.
        private T[] PerVertex<T>(T[] value)
        {
            if (value == null || value.Length == 0)
            {
                return new T[0];
            }
            if (value.Length != _vertices.Length)
            {
                Debug.LogError("Mesh: the supplied array needs to be the same size as the Mesh.vertices array.");
                return new T[0];
            }
            return (T[])value.Clone();
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        /// <summary>
        /// The submesh argument is ignored, so both overloads replace the whole index list; Unity
        /// writes the indices only into the named submesh.
        /// </summary>
        public void SetTriangles(int[] inTriangles, int submesh) { triangles = inTriangles; }
        public void SetTriangles(List<int> inTriangles, int submesh) { triangles = inTriangles.ToArray(); }
        /// <summary>
        /// Only channels 0 and 1 are stored here and any other channel is silently dropped, whereas
        /// Unity accepts UV channels 0 to 7.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0) uv = uvs.ToArray();
            else if (channel == 1) uv2 = uvs.ToArray();
        }

        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }

        /// <summary>
        /// keepVertexLayout is ignored and every array is emptied either way; Unity uses it to
        /// decide whether the vertex attribute layout survives the clear.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _uv = new Vector2[0];
            _uv2 = new Vector2[0];
            _colors = new Color[0];
            _triangles = new int[0];
            bounds = new Bounds();
        }

        public void Clear()
        {
            Clear(true);
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds result = new Bounds(_vertices[0], Vector3.zero);
            for (int i = 1; i < _vertices.Length; i++)
            {
                result.Encapsulate(_vertices[i]);
            }
            bounds = result;
        }

        // Smooth normals: each vertex takes the normalized sum of its triangles' face normals.
        public void RecalculateNormals()
        {
            Vector3[] result = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                result[a] += face;
                result[b] += face;
                result[c] += face;
            }
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].normalized;
            }
            _normals = result;
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy._vertices = (Vector3[])_vertices.Clone();
            copy._normals = (Vector3[])_normals.Clone();
            copy._uv = (Vector2[])_uv.Clone();
            copy._uv2 = (Vector2[])_uv2.Clone();
            copy._colors = (Color[])_colors.Clone();
            copy._triangles = (int[])_triangles.Clone();
            copy.bounds = bounds;
            copy.name = name + " Instance";
            return copy;
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _sharedMesh;
        private bool _meshIsInstance;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set
            {
                _sharedMesh = value;
                _meshIsInstance = false;
            }
        }

        // The first access makes this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!_meshIsInstance)
                {
                    _sharedMesh = _sharedMesh != null ? _sharedMesh.Copy() : new Mesh();
                    _meshIsInstance = true;
                }
                return _sharedMesh;
            }
            set
            {
                _sharedMesh = value;
                _meshIsInstance = true;
            }
        }
    }
}
