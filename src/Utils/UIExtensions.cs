using UnityEngine;

namespace Scripts.Utils
{
    public static class UIExtensions
    {
        public static Vector2 GetSize(this RectTransform rectTransform)
        {
            return rectTransform.rect.size;
        }

        /// <summary>
        /// Keeps the anchors and the pivot's position: the rect grows or shrinks around its pivot.
        /// </summary>
        public static void SetSize(this RectTransform rectTransform, Vector2 size)
        {
            rectTransform.sizeDelta += size - rectTransform.rect.size;
        }

        /// <summary>
        /// Position of the pivot in the parent's space; z is kept.
        /// </summary>
        public static void SetLocalPosition(this RectTransform rectTransform, Vector2 localPosition)
        {
            rectTransform.localPosition = new Vector3(localPosition.x, localPosition.y, rectTransform.localPosition.z);
        }

        public static Vector2 GetRectLocalPosition(this RectTransform rectTransform)
        {
            Vector3 localPosition = rectTransform.localPosition;
            return new Vector2(localPosition.x, localPosition.y);
        }
    }
}
