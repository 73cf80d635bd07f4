using UnityEngine;

namespace Scripts.UI.Components
{
    /// <summary>
    /// DirectionFromCenter is a unit vector; NewLocalRectPosition is it times the layout radius.
    /// </summary>
    public struct RadialLayoutPositioningData
    {
        public Vector2 NewLocalRectPosition;
        public Vector2 DirectionFromCenter;
    }
}
