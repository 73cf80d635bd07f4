/*
 * A button that shows an icon and selected marker from a SelectItemButtonData. On click it invokes
 * the data's parameterless callback when data and callback exist, then raises OnSelectedAction
 * with itself. Unlike SelectButton, it raises the event even when already selected.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
[RequireComponent(typeof(Button))]
public class SelectItemButton : CachedBehaviour
{
    [SerializeField]
    private Image _buttonIcon;
    [SerializeField]
    private Image _selectedIndicator;

    public event Action<SelectItemButton> OnSelectedAction;

    private Button                  _button;
    private SelectItemButtonData _data;

    protected void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClicked);
    }

    public void Setup(SelectItemButtonData data)
    {
        _data = data;
        _buttonIcon.sprite = data.Icon;
        IsSelected = data.IsSelected;
    }

    public bool IsSelected
    {
        // Write-only; the marker's active state is the only record of selection.
        set { _selectedIndicator.gameObject.SetActive(value); }
    }

    private void OnClicked()
    {
        if (CanSendCallback == true)
        {
            _data.Callback();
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
