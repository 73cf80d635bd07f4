using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    /// <summary>
    /// An item reordered by VerticalLayoutDragManipulator; each event passes the item itself.
    /// </summary>
    public interface IDraggableItem
    {
        event Action<IDraggableItem, PointerEventData> OnBeginDragEvent;
        event Action<IDraggableItem, PointerEventData> OnDragEvent;
        event Action<IDraggableItem, PointerEventData> OnEndDragEvent;

        string Id { get; }
        RectTransform DragTransform { get; }
        LayoutElement LayoutElement { get; }
    }
}
