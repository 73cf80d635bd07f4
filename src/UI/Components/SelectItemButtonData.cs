/*
 * Icon, selected flag and parameterless click callback for one SelectItemButton.
 */
using System;
using UnityEngine;

namespace Scripts.UI.Components
{
public class SelectItemButtonData
{
    public Sprite Icon;
    public Action Callback;
    public bool   IsSelected;
}
}
