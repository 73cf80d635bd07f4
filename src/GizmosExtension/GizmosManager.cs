/*
 * Editor debug drawing in which static calls queue shapes into one shared list. Any GizmosManager
 * in the scene draws every queued shape in OnDrawGizmos, each in its own colour, and then restores
 * the previous Gizmos.color. Shapes stay queued until ClearGizmos runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.GizmosExtension
{
    public abstract class GizmoBase
    {
        public Color Color = Color.green;

        public abstract void Draw();
    }

    public class GizmosManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so any code can queue shapes without a reference, and every manager instance
        /// shares the same list.
        /// </summary>
        private static readonly List<GizmoBase> _gizmos = new List<GizmoBase>();

        private void OnDrawGizmos()
        {
            Color initialColor = Gizmos.color;

            foreach(var gizmo in _gizmos)
            {
                gizmo.Draw();
            }

            Gizmos.color = initialColor;
        }

        /// <summary>
        /// Destroying any one manager empties the shared list for all of them.
        /// </summary>
        protected void OnDestroy()
        {
            ClearGizmos();
        }

        public static void DrawWiredCube(Vector3 center, Vector3 size, Color color)
        {
            // Nothing clears the list between draws, so each call adds a shape that is drawn on
            // every later gizmo pass until it is cleared.
            _gizmos.Add(new WireCubeGizmo { Color = color, Center = center, Size = size });
        }

        public static void ClearGizmos()
        {
            _gizmos.Clear();
        }
    }

    public class WireCubeGizmo : GizmoBase
    {
        public Vector3 Center;
        public Vector3 Size;

        public override void Draw()
        {
            Gizmos.color = Color;
            Gizmos.DrawWireCube(Center, Size);
        }
    }
}
