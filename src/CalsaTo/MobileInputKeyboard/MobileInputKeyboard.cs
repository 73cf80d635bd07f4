using UnityEngine;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    public static class MobileInputKeyboard
    {
        /// <summary>
        /// Height in screen pixels of the soft keyboard covering the bottom of the screen; 0 while
        /// it is hidden.
        /// </summary>
        public static int KeyboardHeight
        {
            get { return TouchScreenKeyboard.visible ? Mathf.RoundToInt(TouchScreenKeyboard.area.height) : 0; }
        }
    }
}
