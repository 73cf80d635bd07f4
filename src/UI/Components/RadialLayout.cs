/*
 * Places the active children of this object evenly on a circle of radius Radius, starting at
 * FromAngle and going clockwise or counterclockwise, and can rotate each child to match its angle.
 * Layout runs on UpdateLayout, or on enable when UpdateLayoutOnEnable is set, and
 * ExecuteInEditMode lets it run in the editor too. Children with an IRadialLayoutItem component
 * are told their new local position and unit direction from the centre.
 */
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
[ExecuteInEditMode]
public class RadialLayout : CachedBehaviour
{
    public float Radius;

    [Range(0f, 360f)]
    public float FromAngle;

    public bool RotateItems;
    public bool UpdateLayoutOnEnable;
    public bool PositionClockwise;

    protected void OnEnable()
    {
        if (UpdateLayoutOnEnable == true)
        {
            UpdateLayout();
        }
    }

    public void UpdateLayout()
    {
        List<Transform> visibleTransforms = new List<Transform>();

        foreach (Transform item in CachedTransform)
        {
            // activeSelf looks only at the child's own flag, so a child hidden through this
            // object's parent still counts.
            if (item.gameObject.activeSelf == true)
            {
                visibleTransforms.Add(item);
            }
        }

        // Angle step in radians, e.g. 4 visible children give 90 degrees each; with none the float
        // division yields infinity, but the loop below then runs zero times.
        float itemAngle = 360f / visibleTransforms.Count * Mathf.Deg2Rad;
        float angle     = FromAngle          * Mathf.Deg2Rad;
        float direction = PositionClockwise == true ? 1f : -1f;

        foreach (Transform item in visibleTransforms)
        {
            RectTransform rect     = item.GetComponent<RectTransform>();
            // Angle 0 points up: (sin 0, cos 0) = (0, 1); with direction 1, 90 degrees gives (1,
            // 0), so items go clockwise, and direction -1 mirrors X.
            Vector2       position = new Vector2(direction * Mathf.Sin(angle), Mathf.Cos(angle));
            Vector2       newLocalRectPosition = position * Radius;

            rect.SetLocalPosition(newLocalRectPosition);

            if (RotateItems == true)
            {
                item.localRotation = Quaternion.Euler(0f, 0f, -angle * Mathf.Rad2Deg * direction);
            }

            //if item has circle layout component - inform him about that
            IRadialLayoutItem radialLayoutItem = item.GetComponent<IRadialLayoutItem>();

            if (radialLayoutItem != null)
            {
                radialLayoutItem.OnLocalRectPositionUpdatedByCircleLayout(new RadialLayoutPositioningData
                {
                    NewLocalRectPosition = newLocalRectPosition,
                    DirectionFromCenter  = position
                });
            }

            angle += itemAngle;
        }
    }
}
}
