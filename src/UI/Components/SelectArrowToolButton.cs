/*
 * A tool button with an Id that raises OnSelectedAction when clicked while not selected. Selection
 * itself is set from outside through IsSelected.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
public class SelectArrowToolButton : CachedBehaviour
{
    public int    Id;
    public event Action<SelectArrowToolButton> OnSelectedAction;

    [SerializeField]
    private Button _button;
    [SerializeField]
    private Image   _selectedImage;
    private bool    _isSelected;

    protected void Awake()
    {
        _button.onClick.AddListener(OnClicked);
    }

    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            // A selected tool shows its selected image and hides the button, so it can't be
            // clicked until deselected.
            _selectedImage.gameObject.SetActive(value);
            _button.gameObject.SetActive(!value);
            _isSelected = value;
        }
    }

    private void OnClicked()
    {
        if (IsSelected == false)
        {
            OnSelectedAction?.Invoke(this);
        }
    }

    protected void OnDestroy()
    {
        OnSelectedAction = null;
    }
}
}
