/*
 * A labelled row of pooled choice buttons. Setup sets the label, returns all pooled buttons and
 * detaches old handlers, then borrows one button per data entry in order and remembers the one
 * marked selected. A click clears the previous marker and marks the clicked button, keeping one
 * button marked.
 */
using System.Collections.Generic;
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.UI.Components
{
public class SelectionItem : CachedBehaviour
{
    [SerializeField]
    private GameObjectPool _selectButtonsPool;
    [SerializeField]
    private TextMeshProUGUI      _text;

    [SerializeField]
    public TextMeshProUGUIScroller Scroller;
    
    private SelectItemButton          _selectedButton;
    private readonly List<SelectItemButton> _activeButtons = new List<SelectItemButton>();

    public void Setup(string text, SelectItemButtonData[] buttons)
    {
        _text.text = text;
        _text.ForceMeshUpdate();
        
        _selectButtonsPool.ReturnAll();
        // Handlers come off before reuse, so a pooled button borrowed again doesn't call
        // OnItemSelected twice.
        _activeButtons.ForEach(button => button.OnSelectedAction -= OnItemSelected);
        _activeButtons.Clear();
        
        int siblingIndex = 0;
        foreach (SelectItemButtonData data in buttons)
        {
            SelectItemButton button = _selectButtonsPool.Borrow<SelectItemButton>();
            button.Setup(data);
            button.OnSelectedAction += OnItemSelected;
            // Sibling order follows the data array order, e.g. the third entry gets index 2.
            button.CachedTransform.SetSiblingIndex(siblingIndex++);
            _activeButtons.Add(button);
            
            if (data.IsSelected == true)
            {
                // If several entries are marked selected, the last one is remembered.
                _selectedButton = button;
            }
        }
        
        Scroller.ResetTextPosition();
    }

    private void OnItemSelected(SelectItemButton selectItemButton)
    {
        if (_selectedButton != null)
        {
            _selectedButton.IsSelected = false;
        }

        
        _selectedButton = selectItemButton;
        _selectedButton.IsSelected = true;
    }
}
}
