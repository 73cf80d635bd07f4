/*
 * One entry in a background-image list, with the image preview, a delete button, a select button
 * and a selected marker. It relays begin-drag, drag and end-drag from its DragableItem as
 * IDraggableItem events, passing itself instead of the DragableItem. Delete and select clicks are
 * raised as events, and every decision is left to the listener. Setup must run before Id is read,
 * since Id comes from the stored BackgroundImageData.
 */
using System;
using Scripts.MindMap.Resources;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
[RequireComponent(typeof(LayoutElement))]
public class SelectBackgroundItem : CachedBehaviour, IDraggableItem
{
    [SerializeField]
    private Button      _deleteButton;
    [SerializeField]
    private Button      _selectButton;
    [SerializeField]
    private RawImage    _backgroundImage;
    [SerializeField]
    private DragableItem            _dragableItem;
    [SerializeField]
    private GameObject _isSelectedIndicator;

    [HideInInspector]
    public BackgroundImageData BackgroundImageData;

    public event Action<IDraggableItem, PointerEventData> OnBeginDragEvent;
    public event Action<IDraggableItem, PointerEventData> OnDragEvent;
    public event Action<IDraggableItem, PointerEventData> OnEndDragEvent;
    public event Action<SelectBackgroundItem> OnDeleteButtonClickedEvent;
    public event Action<SelectBackgroundItem> OnSelectButtonClickedEvent;
    
    private void Awake()
    {
        // RequireComponent guarantees this component exists; it is exposed through the
        // LayoutElement property.
        LayoutElement = GetComponent<LayoutElement>();
        _deleteButton.onClick.AddListener(OnDeleteButtonClicked);
        _selectButton.onClick.AddListener(OnSelectButtonClicked);
        _dragableItem.OnBeginDragEvent += OnDragableItemBeginDragEvent;
        _dragableItem.OnDragEvent += OnDragableItemDragEvent;
        _dragableItem.OnEndDragEvent += OnDragableItemEndDragEvent;
    }

    private void OnDestroy()
    {
        // Unity's null check also catches a destroyed or unassigned DragableItem, so unsubscribing
        // is skipped then.
        if (_dragableItem != null)
        {
            _dragableItem.OnBeginDragEvent -= OnDragableItemBeginDragEvent;
            _dragableItem.OnDragEvent -= OnDragableItemDragEvent;
            _dragableItem.OnEndDragEvent -= OnDragableItemEndDragEvent;
        }
    }
    
    private void OnDragableItemEndDragEvent(DragableItem dragableItem, PointerEventData pointerEventData)
    {
        OnEndDragEvent?.Invoke(this, pointerEventData);
    }
    
    private void OnDragableItemDragEvent(DragableItem dragableItem, PointerEventData pointerEventData)
    {
        OnDragEvent?.Invoke(this, pointerEventData);
    }

    private void OnDragableItemBeginDragEvent(DragableItem dragableItem, PointerEventData pointerEventData)
    {
        OnBeginDragEvent?.Invoke(this, pointerEventData);
    }

    public void Setup(BackgroundImageData imageData)
    {
        BackgroundImageData = imageData;
        _backgroundImage.texture = imageData.PreviewTexture;
        // Built-in images cannot be deleted, so their delete button is hidden.
        _deleteButton.gameObject.SetActive(!imageData.IsBuiltIn);
    }

    private void OnDeleteButtonClicked()
    {
        OnDeleteButtonClickedEvent?.Invoke(this);
    }

    private void OnSelectButtonClicked()
    {
        OnSelectButtonClickedEvent?.Invoke(this);
    }
    
    /// <summary>
    /// Throws if Setup has not yet stored BackgroundImageData.
    /// </summary>
    public string              Id              => BackgroundImageData.Id;
    public RectTransform       DragTransform   => CachedRectTransform;
    
    public bool IsSelected
    {
        set
        {
            // Write-only: the listener keeps the selection state, and this only toggles the
            // marker.
            _isSelectedIndicator.gameObject.SetActive(value);
        }
    }
    
    public LayoutElement LayoutElement { get; private set; }
}
}
