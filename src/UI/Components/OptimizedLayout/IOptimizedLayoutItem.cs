/*
 * Layout element contract: a rect transform plus separately settable layout and data indices.
 */
using UnityEngine;

namespace Scripts.UI.Components.OptimizedLayout
{
#pragma warning disable
    public interface IOptimizedLayoutItem
    {
        RectTransform RectTransform { get; }
        int LayoutIndex { get; set; }
        int DataIndex { get; set; }
    }
#pragma warning restore
}
