/*
 * Hosts the shared SamsungPopupFixPanel inside a popup. Each time this object is enabled it
 * reparents the panel here, zeroes its local position and rotation, sets unit scale and stretches
 * it to this rect. It then activates the panel at the configured sibling index.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
public class SamsungPopupFixPanelPlaceholder : CachedBehaviour
{
    [SerializeField]
    private int _siblingIndex;

    private SamsungPopupFixPanel _samsungMenuFixPanel;

    protected void Awake()
    {
        _samsungMenuFixPanel = ServiceLocator.Resolve<SamsungPopupFixPanel>();

        if (_samsungMenuFixPanel == null)
        {
            Log.Error("SamsungPopupFixPanel failed on " + gameObject.name);
            // Disabling here prevents OnEnable from calling SetupPanel on a null reference.
            enabled = false;
        }
    }

    protected void OnEnable()
    {
        SetupPanel();
    }

    private void SetupPanel()
    {
        _samsungMenuFixPanel.CachedTransform.SetParent(CachedTransform);
        _samsungMenuFixPanel.CachedTransform.localPosition = Vector3.zero;
        _samsungMenuFixPanel.CachedTransform.localScale = Vector3.one;
        _samsungMenuFixPanel.CachedTransform.localRotation = Quaternion.identity;

        // Anchors (0,0) to (1,1) with zero offsets make the panel exactly the placeholder's size.
        _samsungMenuFixPanel.CachedRectTransform.anchorMin = Vector2.zero;
        _samsungMenuFixPanel.CachedRectTransform.anchorMax = Vector2.one;
        _samsungMenuFixPanel.CachedRectTransform.offsetMax = Vector2.zero;
        _samsungMenuFixPanel.CachedRectTransform.offsetMin = Vector2.zero;

        _samsungMenuFixPanel.gameObject.SetActive(true);
        // Done last because SetParent appends the panel as the last child.
        _samsungMenuFixPanel.CachedTransform.SetSiblingIndex(_siblingIndex);
    }
}
}
