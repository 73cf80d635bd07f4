/*
 * Import menu view that wires its two buttons to the matching IImportMenuController methods in
 * Awake. Initialize does nothing, and the click handlers call the controller directly. Controller
 * must therefore hold an IImportMenuController before either button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
	public class ImportMenuView : MenuView
	{
		[SerializeField]
		private Button _importFromDeviceButton;
		[SerializeField]
		private Button _importFromGoogleDriveButton;
				
		private IImportMenuController _controller;
		
		public override IMenuController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                // Any other controller type is stored as null.
                _controller = value as IImportMenuController;
            }
        }
        
        public override Menus MenuType
        {
            get
            {
                return Menus.ImportMindMap; 
            }
        }
        
         public override void Initialize()
		{
            
		}
				
		protected void Awake()
		{
			_importFromDeviceButton.onClick.AddListener( OnImportFromDeviceClicked );
			_importFromGoogleDriveButton.onClick.AddListener( OnImportFromGoogleDriveClicked );
		}

		private void OnImportFromGoogleDriveClicked()
		{			
            _controller.OnImportFromGoogleDrive();
        }
		
		private void OnImportFromDeviceClicked()
		{						            
            _controller.OnImportFromDevice();
        }
	}
}
