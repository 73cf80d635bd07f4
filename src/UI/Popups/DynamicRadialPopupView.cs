/*
 * Fills a radial popup with pooled buttons, one per entry in the controller's button data, and
 * exposes them to the base class through ActiveButtons. Initialize first returns any previous
 * buttons, then borrows, orders and sets up new ones and registers each tooltip scroller before
 * the radial layout is recomputed. Clear and OnDestroy release the buttons through the same
 * helper.
 */
using System.Collections.Generic;
using Scripts.MindMap;
using Scripts.UI.Components;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class DynamicRadialPopupView : RadialPopupViewBase
    {
        public override Popups PopupType => Popups.DynamicRadialPopup;

        [SerializeField] GameObjectPool _buttonsPool;
        [SerializeField] RadialLayout _buttonsLayout;

        protected override IEnumerable<RadialButton> ActiveButtons => _activeButtons;

        readonly List<RadialButton> _activeButtons = new List<RadialButton>();


        public override void Initialize()
        {
            base.Initialize();

            ClearButtons();

            int siblingIndex = 0;
            foreach (MindMapActionButtonData buttonData in RadialPopupController.RadialButtonsData)
            {
                RadialButton button = _buttonsPool.Borrow<RadialButton>();
                // Keeps the child order the same as the data order, even for buttons reused from
                // the pool.
                button.transform.SetSiblingIndex(siblingIndex++);
                button.Setup(buttonData);
                _activeButtons.Add(button);
                TooltipsScrollerManager.AddScrollingItem(button.TooltipScroller);
            }

            _buttonsLayout.UpdateLayout();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            ClearButtons();
        }

        public override void Clear()
        {
            base.Clear();
            ClearButtons();
        }

        void ClearButtons()
        {
            foreach (RadialButton button in _activeButtons)
            {
                // Unity objects that have been destroyed compare equal to null, so during teardown
                // buttons or the pool that are already gone are skipped.
                if (button != null)
                {
                    button.Clear();
                }
            }
            
            _activeButtons.Clear();

            if (_buttonsPool != null)
            {
                _buttonsPool.ReturnAll();
            }
        }
    }
}
