/*
 * A radial popup with a fixed set of buttons. Initialize fills the buttons in order from the
 * controller's button data and registers each filled button's tooltip scroller. It then clears and
 * disables the buttons that are left over. The data must not have more entries than there are
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class PredefinedRadialPopup : RadialPopupViewBase
    {
        [SerializeField] private RadialButton[] _radialButtons;

        public override Popups PopupType { get { return Popups.PredefinedRadialPopup; } }

        public override void Initialize()
        {
            base.Initialize();
            int buttonIndex = 0;
            foreach (var buttonData in RadialPopupController.RadialButtonsData)
            {
                TooltipsScrollerManager.AddScrollingItem(_radialButtons[buttonIndex].TooltipScroller);
                _radialButtons[buttonIndex++].Setup(buttonData);
            }
            // Continues from where the data ran out. Example: 3 entries and 5 buttons clear and
            // disable buttons 3 and 4.
            for (; buttonIndex < _radialButtons.Length; buttonIndex++)
            {
                _radialButtons[buttonIndex].Clear();
                _radialButtons[buttonIndex].Disable();
            }
        }

        public override void Clear()
        {
            base.Clear();
            foreach (var radialButton in _radialButtons)
            {
                radialButton.Clear();
            }
        }

        /// <summary>
        /// Returns every button, including the disabled ones.
        /// </summary>
        protected override IEnumerable<RadialButton> ActiveButtons
        {
            get { return _radialButtons; }
        }
    }
}
