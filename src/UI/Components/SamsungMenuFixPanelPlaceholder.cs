/*
 * Marks a spot in a menu where the shared SamsungMenuFixPanel should appear. Each time this
 * placeholder is enabled it moves the panel under itself, resets its local transform and stretches
 * it to fill this rect. It then activates the panel and puts it at the configured sibling index,
 * so the placeholder enabled last holds the panel.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
public class SamsungMenuFixPanelPlaceholder : CachedBehaviour
{
    [SerializeField]
    private int _siblingIndex;

    private SamsungMenuFixPanel _samsungMenuFixPanel;

    protected void Awake()
    {
        _samsungMenuFixPanel = ServiceLocator.Resolve<SamsungMenuFixPanel>();

        if (_samsungMenuFixPanel == null)
        {
            Log.Error("SamsungFixPanel failed on " + gameObject.name);
            // Disabling in Awake keeps Unity from calling OnEnable, so SetupPanel never runs with
            // a null panel.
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

        _samsungMenuFixPanel.CachedRectTransform.anchorMin = Vector2.zero;
        _samsungMenuFixPanel.CachedRectTransform.anchorMax = Vector2.one;
        _samsungMenuFixPanel.CachedRectTransform.offsetMax = Vector2.zero;
        _samsungMenuFixPanel.CachedRectTransform.offsetMin = Vector2.zero;

        _samsungMenuFixPanel.gameObject.SetActive(true);
        // Set after SetParent, which makes the panel the last child, so the chosen index decides
        // its draw order among siblings.
        _samsungMenuFixPanel.CachedTransform.SetSiblingIndex(_siblingIndex);
    }
}
}
