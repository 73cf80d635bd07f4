/*
 * Contract for a UI element that raises begin, move and end drag events, each carrying itself and
 * the pointer data, and names the layout item it drags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Scripts.UI.Components.OptimizedLayout
{
#pragma warning disable
    public interface IOptimizedLayoutDragTrigger
    {
        event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnBeginDragEvent;
        event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnDragEvent;
        event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnEndDragEvent;

        RectTransform CachedRectTransform { get; }
        IOptimizedLayoutItem ItemToDrag { get; }
    }
#pragma warning restore
}
