/*
 * Pairs the two finger drags of one two-finger gesture, each holding its finger id, start position
 * and latest delta.
 */
using UnityEngine;

namespace Scripts.Input
{
    public class TwoFingerDragEventData
    {
        public DragEventData Drag1;
        public DragEventData Drag2;
        public int EventId;
        public bool IsInUse;

        /// <summary>
        /// Projects the fingers' relative movement onto the line between their start positions.
        /// Example: starts (0,0) and (100,0) with deltas (-5,0) and (5,0) give 10*100 &gt; 0, so
        /// they are moving apart.
        /// </summary>
        public bool IsMovingOut => Vector2.Dot(Drag2.delta - Drag1.delta, Drag2.Position - Drag1.Position) > 0;
    }
}
