/*
 * One background choice: the image id, the icon texture, the selected flag and a callback that
 * receives this same data object.
 */
using System;
using UnityEngine;

namespace Scripts.UI.Components
{
public class SelectBackgroundButtonData
{
    public string                         BackgroundImageId;
    public Texture2D                      Icon;
    public Action<SelectBackgroundButtonData> Callback;
    public bool                           IsSelected;
}
}
