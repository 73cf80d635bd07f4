/*
 * Bends a TextMeshPro text's meshes onto a vertical cylinder of the configured radius around the
 * local Y axis. ModifyMesh, which can also be run from the Inspector context menu, processes the
 * main mesh and every TMP_SubMesh child mesh.
 */
using TMPro;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class TextMeshProMeshModifier : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro _textMeshPro;

        [SerializeField]
        private float _circleRadius;

        [ContextMenu("Modify Mesh")]
        public void ModifyMesh()
        {
            ModifyMesh(_textMeshPro.mesh);
            foreach (var subMesh in _textMeshPro.GetComponentsInChildren<TMP_SubMesh>())
            {
                ModifyMesh(subMesh.mesh);
            }
        }

        /// <summary>
        /// Treats each vertex's x as arc length: it becomes an angle and then a point on the circle
        /// in the XZ plane, with x = 0 landing at z = -radius. The y value is kept and the old z is
        /// dropped. Each call starts from the current vertices, so calling again without a mesh
        /// rebuild bends them a second time.
        /// </summary>
        private void ModifyMesh(Mesh mesh)
        {
            Vector3[] vertices = mesh.vertices;

            for (var i = 0; i < vertices.Length; i++)
            {
                var vert = vertices[i];

                // With radius 2 the divisor is 2, so x = 2 maps to 1 radian.
                var angle = vert.x / _circleRadius;
                vert.x = Mathf.Sin(angle) * _circleRadius;
                vert.z = -Mathf.Cos(angle) * _circleRadius;
                vertices[i] = vert;
            }

            mesh.vertices = vertices;
        }
    }
}
