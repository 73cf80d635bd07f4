/*
 * A background-choice button that shows the icon and selected marker from a
 * SelectBackgroundButtonData. A click first calls the data's callback with that data, if both
 * exist, then raises OnSelectedAction. It never changes its own marker.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
[RequireComponent(typeof(Button))]
public class SelectBackgroundItemButton : CachedBehaviour
{
    [SerializeField]
    private RawImage _buttonIcon;
    [SerializeField]
    private Image _selectedIndicator;

    public event Action<SelectBackgroundItemButton> OnSelectedAction;

    private Button                  _button;
    private SelectBackgroundButtonData _data;

    protected void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClicked);
    }

    public void Setup(SelectBackgroundButtonData data)
    {
        _data = data;
        _buttonIcon.texture = data.Icon;
        IsSelected = data.IsSelected;
    }

    /// <summary>
    /// Re-reads the flag from the stored data, so a caller can change the data and refresh the
    /// marker; Setup must have run first.
    /// </summary>
    public void UpdateSelectionState()
    {
        IsSelected = _data.IsSelected;
    }
    
    public bool IsSelected
    {
        // The indicator's own active flag is the only record of selection.
        get { return _selectedIndicator.gameObject.activeSelf; }
        set { _selectedIndicator.gameObject.SetActive(value); }
    }

    private void OnClicked()
    {
        if (CanSendCallback == true)
        {
            _data.Callback(_data);
        }
        
        OnSelectedAction?.Invoke(this);
    }

    private bool CanSendCallback
    {
        get
        {
            return _data != null && _data.Callback != null;
        }
    }
}
}
