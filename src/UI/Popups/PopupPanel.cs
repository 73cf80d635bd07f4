/*
 * Base for layout panels that take the parts of a TPopupView and place them into the panel's own
 * slots through Activate. Show and Hide only toggle the panel's GameObject.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
    public abstract class PopupPanel<TPopupView> : MonoBehaviour where TPopupView : PopupView
    {
        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
        
        public virtual void Show()
        {
            gameObject.SetActive(true);

        }

        public abstract void Activate(TPopupView view);

        /// <summary>
        /// Zeroing both offsets makes the child's rect match its anchor area inside the new parent,
        /// and the rotation is reset. Scale and anchors are left unchanged.
        /// </summary>
        protected void Reparent(RectTransform child, RectTransform parent)
        {
            child.SetParent(parent);
            child.offsetMax = Vector2.zero;
            child.offsetMin = Vector2.zero;
            child.localRotation = Quaternion.identity;
        }
    }
}
