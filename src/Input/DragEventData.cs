/*
 * Data for one drag gesture. Position is where the drag started, and currentPosition and delta are
 * updated each frame by the input provider. Id matches the press the drag came from.
 */
using UnityEngine;

namespace Scripts.Input
{
    public class DragEventData : IPressEventData
    {
        public Vector2 currentPosition;
        public Vector2 delta;

        public float realStartTime;

        public float DragDuration
        {
            // Uses real time since startup, so a change of Time.timeScale does not alter the
            // duration.
            get { return Time.realtimeSinceStartup - realStartTime; }
        }

        public Vector2 TotalDelta
        {
            // Offset from the drag's start. A start of (10,10) with a current position of (30,5)
            // gives (20,-5).
            get { return currentPosition - Position; }
        }

        public int Id { get; set; }
        public Vector2 Position { get; set; }

        public override string ToString()
        {
            return string.Format("id: {0} position: {1} delta: {2} realStartTime: {3}", Id, Position, delta, realStartTime);
        }
    }
}
