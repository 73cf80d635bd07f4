/*
 * Builds a glow mesh for this object's MeshFilter from the meshes of a TextMesh Pro text.
 * RebuildMesh merges every MeshFilter under the target into one mesh, groups its triangles into
 * quads and pushes each quad's corners outward by glowOffset. Alpha rewrites the alpha of the
 * current mesh's vertex colors. Awake must run before either of them, because it caches this
 * object's MeshFilter and the target's Transform; target has to be assigned.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Scripts.Utils
{
    [RequireComponent(typeof(MeshFilter))]
    public class GlowRenderer : MonoBehaviour
    {
        [SerializeField] private Vector2 glowOffset;
        [SerializeField] private TMP_Text target;
        
        private MeshFilter meshFilter;
        private MeshFilter[] targets;
        private Transform targetTransform;
        
        public float Alpha
        {
            set
            {
                // With no mesh built yet the setter does nothing; otherwise every vertex color
                // gets the new alpha, and the array is assigned back so the mesh takes it.
                Mesh mesh = meshFilter.sharedMesh;
                if (mesh == null) return;

                var colors = mesh.colors;
                for (var i = 0; i < colors.Length; i++)
                {
                    colors[i].a = value;
                }
                mesh.colors = colors;
            }
        }
        
        protected void Awake()
        {
            meshFilter = GetComponent<MeshFilter>();
            targetTransform = target.transform;
        }
        
        [ContextMenu("Rebuild Mesh")]
        public void RebuildMesh()
        {
            // GetComponentsInChildren also returns a MeshFilter on the target itself, so the
            // cached array is refreshed when its length differs from the child count plus one.
            if (targets == null || targetTransform.childCount + 1 != targets.Length)
            {
                targets = targetTransform.GetComponentsInChildren<MeshFilter>();
            }

            var mesh = new Mesh();
            var verts = new List<Vector3>();
            var uvs = new List<Vector2>();
            var indices = new List<int>();
            var colors = new List<Color>();
            var quads = new List<Quad>();
            foreach (var field in targets)
            {
                var sharedMesh = field.sharedMesh;
                var vertices = sharedMesh.vertices;
                var tUvs = sharedMesh.uv2;
                var sourceColor = sharedMesh.colors;
                // Source triangle indices are shifted by the number of vertices already added, so
                // they point at this mesh's copies in the merged arrays. Positions are copied in
                // each source's local space, and the source's uv2 becomes the glow mesh's uv.
                var indicesOffset = verts.Count;
                for (var vertexIndex = 0; vertexIndex < sharedMesh.vertexCount; vertexIndex++)
                {
                    verts.Add(vertices[vertexIndex]);
                    uvs.Add(tUvs[vertexIndex]);
                    colors.Add(sourceColor[vertexIndex]);
                }

                var sourceIndices = sharedMesh.triangles;
                for (var i = 0; i < sourceIndices.Length; i++)
                {
                    indices.Add(sourceIndices[i] + indicesOffset);
                    // Every third index closes a triangle. A triangle that shares at least two
                    // vertices with an existing quad joins it; otherwise it starts a new quad.
                    // This keeps the two triangles of a glyph quad together.
                    if ((i + 1) % 3 == 0)
                    {
                        // determine baked quad
                        var v1 = sourceIndices[i - 2] + indicesOffset;
                        var v2 = sourceIndices[i - 1] + indicesOffset;
                        var v3 = sourceIndices[i] + indicesOffset;

                        var quad = quads.Find(q => q.IsPart(v1, v2, v3));
                        if (quad == null)
                        {
                            quad = new Quad();
                            quads.Add(quad);
                        }

                        quad.Update(v1, v2, v3);
                    }
                }
            }

            var vertsArray = verts.ToArray();

            foreach (var quad in quads)
            {
                quad.ApplyGlowOffset(vertsArray, glowOffset);
            }

            mesh.vertices = vertsArray;
            mesh.uv = uvs.ToArray();
            mesh.colors = colors.ToArray();
            mesh.triangles = indices.ToArray();
            // Each rebuild creates a new Mesh and makes it the shared mesh.
            meshFilter.sharedMesh = mesh;
        }

        private class Quad
        {
            public readonly List<int> verticies = new List<int>();

            public bool IsPart(int v1, int v2, int v3)
            {
                int count = 0;
                if (verticies.Contains(v1))
                {
                    count++;
                }
                
                if (verticies.Contains(v2))
                {
                    count++;
                }
                
                if (verticies.Contains(v3))
                {
                    count++;
                }

                // Two shared vertices mean the triangle shares an edge with this quad.
                return count > 1;
            }

            public void Update(int v1, int v2, int v3)
            {
                if (!verticies.Contains(v1))
                {
                    verticies.Add(v1);
                }
                
                if (!verticies.Contains(v2))
                {
                    verticies.Add(v2);
                }
                
                if (!verticies.Contains(v3))
                {
                    verticies.Add(v3);
                }
            }

            public void ApplyGlowOffset(Vector3[] verts, Vector2 glowOffset)
            {
                // The bounding box covers x and y only; z is neither measured nor changed.
                Vector3 min = Vector2.one * float.MaxValue;
                Vector3 max = Vector2.one * float.MinValue;
                
                foreach (var index in verticies)
                {
                    var pos = verts[index];
                    min = Vector2.Min(min, pos);
                    max = Vector2.Max(max, pos);
                }
                
                foreach (var index in verticies)
                {
                    var pos = verts[index];
                    // Vertices at the origin are left in place.
                    if (Mathf.Approximately(pos.x, 0) && Mathf.Approximately(pos.y, 0))
                    {
                        continue;
                    }
                    
                    var xOffset = (pos.x - min.x) / (max.x - min.x);
                    var yOffset = (pos.y - min.y) / (max.y - min.y);

                    // The normalized position t runs from 0 at the min edge to 1 at the max edge,
                    // and the vertex moves by glowOffset times (2t - 1). Example: with x from 2 to
                    // 10 and glowOffset.x of 1, x = 2 moves to 1 and x = 10 moves to 11, widening
                    // the quad by 1 on each side.
                    pos.x -= glowOffset.x - 2 * glowOffset.x * xOffset;
                    pos.y -= glowOffset.y - 2 * glowOffset.y * yOffset;
                    verts[index] = pos;
                }
            }
        }
    }
}
