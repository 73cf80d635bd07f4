/*
 * Places the active children of this transform on a circle of Radius around its origin, stepping
 * AngleStep degrees from a start angle. It can optionally rotate each item to point outward. It
 * runs in edit mode too, and lays out on enable only when UpdateLayoutOnEnable is set; otherwise
 * callers invoke UpdateLayout.
 */
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    /// <summary>
    /// Represent a circle layout for ui elements.
    /// </summary>
    [ExecuteInEditMode]
    public class CircleLayout : CachedBehaviour
    {
        public float Radius;
        [Range(0f, 360f)]
        public float MinFromAngle;
        [Range(0f, 360f)]
        public float MaxFromAngle;
        [Range(0f, 360f)]
        public float AngleStep;
        public bool RotateItems;
        public bool UpdateLayoutOnEnable;
        public bool PositionClockwise;

        protected void OnEnable()
        {
            if (UpdateLayoutOnEnable)
            {
                UpdateLayout();
            }
        }

        public void UpdateLayout()
        {
            var activeItems = new List<Transform>();
            foreach (Transform child in CachedTransform)
            {
                if (child.gameObject.activeSelf)
                {
                    activeItems.Add(child);
                }
            }

            // The start angle centres the spread on MaxFromAngle but never goes below
            // MinFromAngle. Example: 3 items, step 30, max 90 and min 0 give max(0, 90 - 30) = 60,
            // so the items sit at 60, 90 and 120 degrees.
            var currentAngle = Mathf.Max(
                MinFromAngle, 
                MaxFromAngle - (activeItems.Count - 1) * AngleStep / 2) * Mathf.Deg2Rad;
            var multiplier = PositionClockwise ? 1f : -1f;

            foreach (var t in activeItems)
            {
                var item = t.GetComponent<RectTransform>();
                // Angle 0 is straight up (sin 0, cos 1). The multiplier flips x, so with
                // PositionClockwise true the angles grow toward +x, otherwise toward -x.
                var itemPosition = new Vector2(multiplier * Mathf.Sin(currentAngle), Mathf.Cos(currentAngle));
                var target = itemPosition * Radius;
                item.SetLocalPosition(target);
                if (RotateItems)
                {
                    // The rotation uses the same sign, so each item's up axis points outward along
                    // its radius in both directions.
                    t.localRotation = Quaternion.Euler(0f, 0f, (-currentAngle * Mathf.Rad2Deg) * multiplier);
                }
                currentAngle += AngleStep * Mathf.Deg2Rad;
            }


        }
    }
}
