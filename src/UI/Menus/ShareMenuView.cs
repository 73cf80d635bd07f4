/*
 * Builds the list of share options from the controller, one pooled ShareOptionItem per option, and
 * passes a tapped option back to the controller's OnShare.
 */
using Scripts.MindMap;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
    public class ShareMenuView : MenuView
    {
        [SerializeField]
        private GameObjectPool _optionsPool;
        
        private IShareMenuController _controller;
        public override IMenuController Controller
        {
            get { return _controller; }
            set { _controller = value as IShareMenuController; }
        }

        public override Menus MenuType { get { return Menus.Share; } }

        public override void Initialize()
        {
            // All items go back to the pool first, so a repeated Initialize does not stack a
            // second set.
            _optionsPool.ReturnAll();
            
            foreach (var item in _controller.ShareOptions)
            {
                var shareOptionItem = _optionsPool.Borrow<ShareOptionItem>();
                // A pooled item can come back still subscribed, so the handler is removed before
                // it is added to keep exactly one subscription.
                shareOptionItem.OnShareAction -= OnShareOptionSelected;
                shareOptionItem.OnShareAction += OnShareOptionSelected;
                shareOptionItem.Setup(item);
                var transform = shareOptionItem.CachedTransform;
                
                // Sibling order follows each option's OrderId rather than its position in the
                // array.
                transform.SetSiblingIndex(item.OrderId);
            }
        }

        private void OnShareOptionSelected(MindMapShareSettings shareSettings)
        {
            _controller.OnShare(shareSettings);
        }
    }
}
