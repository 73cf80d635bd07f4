/*
 * Holds one item's layout record: its index into the source data, its size, its position as both a
 * normalized value and a vector, and its top and bottom margins. Clear sets DataIndex to -1,
 * outside any valid index, and zeroes every other field so the record can be reused.
 */
namespace Scripts.UI.Components.OptimizedLayout
{
    using UnityEngine;

    public class ItemLayoutData
    {
        public int DataIndex;
        public Vector2 Size;
        public float NormalizedPositionInLayout;
        public Vector2 PositionInLayout;
        public float MarginTop;
        public float MarginBottom;

        public void Clear()
        {
            DataIndex = -1;
            Size = Vector2.zero;
            NormalizedPositionInLayout = 0;
            PositionInLayout = Vector2.zero;
            MarginTop = 0;
            MarginBottom = 0;
        }
    }
}
