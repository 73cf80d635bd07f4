using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Utils.UI
{
    public static class LayoutElementExtensions
    {
        /// <summary>
        /// Makes the element take the same room in a layout as the source. A preferred size the
        /// source leaves unset is taken from its current rect, so the element keeps the source's
        /// slot.
        /// </summary>
        public static void FillWith(this LayoutElement layoutElement, LayoutElement source)
        {
            RectTransform sourceRectTransform = source.GetComponent<RectTransform>();
            Vector2 sourceSize = sourceRectTransform != null ? sourceRectTransform.rect.size : Vector2.zero;

            layoutElement.ignoreLayout = source.ignoreLayout;
            layoutElement.minWidth = source.minWidth;
            layoutElement.minHeight = source.minHeight;
            layoutElement.preferredWidth = source.preferredWidth >= 0 ? source.preferredWidth : sourceSize.x;
            layoutElement.preferredHeight = source.preferredHeight >= 0 ? source.preferredHeight : sourceSize.y;
            layoutElement.flexibleWidth = source.flexibleWidth;
            layoutElement.flexibleHeight = source.flexibleHeight;
            layoutElement.layoutPriority = source.layoutPriority;
        }
    }
}
