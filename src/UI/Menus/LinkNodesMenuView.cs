/*
 * Link-nodes menu view that passes node taps from its required SelectNodeByTap component, and
 * confirm clicks, to the ILinkNodesMenuController. It also drives the shared
 * LinkingNodeMarkerManager. Initialize points the marker at the source core and the current target
 * core and shows it, each tap updates the target, and Close hides it. The controller must be set
 * before Initialize, which shows the controller's icon and hint and calls OnViewInitialized.
 */
using Scripts.MindMap;
using Scripts.MindMap.Layout;
using Scripts.UI.Components;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
	[RequireComponent( typeof( SelectNodeByTap ) )]
    public class LinkNodesMenuView : OrientationAdjustingMenuView<LinkNodesMenuView, LinkNodesMenuPanel>
    {
		[SerializeField]
		private Button _linkNodeButton;
        [SerializeField]
        private Image _actionImage;
		[SerializeField]
		private TextMeshProUGUI _actionTooltip;

        private ILinkNodesMenuController _controller;
		private SelectNodeByTap _nodeSelecter;
		private LinkingNodeMarkerManager _linkingNodeMarkerManager;

        public override IMenuController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                _controller = value as ILinkNodesMenuController;
            }
        }
        
        public override Menus MenuType
        {
            get
            {
                return Menus.LinkNodes;
            }
        }
		
						
		public override void Initialize()
		{
            base.Initialize();

			_actionImage.sprite = _controller.LinkIcon;
            _actionTooltip.text = _controller.LinkActionString;

			_controller.OnViewInitialized();

			// LinkToNodeCore stays null until a valid node is tapped, so the marker starts with
			// only the source core set.
			_linkingNodeMarkerManager.LinkToCore = _controller.LinkToNodeCore;
			_linkingNodeMarkerManager.LinkingCore = _controller.LinkingNodeCore;
			_linkingNodeMarkerManager.gameObject.SetActive( true );
		}

		public override void Close()
		{
			base.Close();

			_linkingNodeMarkerManager.gameObject.SetActive( false );
		}

        /// <summary>
        /// Write-only. The controller sets it from CanLinkNodes after initialization and after each
        /// valid tap.
        /// </summary>
        public bool IsConfirmButtonEnabled
        {       
            set
            {
                _linkNodeButton.interactable = value;
            }
        }

		protected void Awake()
		{
			_linkingNodeMarkerManager = ServiceLocator.Resolve<LinkingNodeMarkerManager>();
			_nodeSelecter = GetComponent<SelectNodeByTap>();
			_nodeSelecter.OnNodeSelectedAction += OnNodeSelected;			
			_linkNodeButton.onClick.AddListener( OnLinkToNodeClicked );
		}

		protected void OnDestroy()
		{
			if( _linkNodeButton != null )
			{
				_linkNodeButton.onClick.RemoveAllListeners();
			}

			if( _nodeSelecter != null )
			{
				_nodeSelecter.OnNodeSelectedAction -= OnNodeSelected;
			}
		}

		private void OnLinkToNodeClicked()
		{
			_controller.OnConfirmLink();
		}

		protected virtual void OnNodeSelected( NodeCore nodeView )
		{
            _controller.OnNodeSelected( nodeView );
			// Read back after the controller call, because an invalid tap leaves the previous
			// target unchanged.
			_linkingNodeMarkerManager.LinkToCore = _controller.LinkToNodeCore;
		}
	}
}
