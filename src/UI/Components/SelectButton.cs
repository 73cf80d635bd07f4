/*
 * A generic selectable button with an Id. Clicking it while not selected raises OnSelectedAction,
 * and IsSelected toggles the selected image while the button stays clickable.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
public class SelectButton : CachedBehaviour
{
    public int    Id;
    public event Action<SelectButton> OnSelectedAction;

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
            _selectedImage.gameObject.SetActive(value);
            _isSelected = value;
        }
    }

    private void OnClicked()
    {
        // A click on an already selected button raises nothing, so the owner only hears of real
        // changes.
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
