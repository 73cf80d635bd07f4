/*
 * Represents one entry in a file list. Setup() stores the full path and directory flag, shows only
 * the file name, and chooses a folder or JSON-file icon. A button tap raises OnSelectEvent with
 * the item itself, so a single handler can serve every item.
 */
using System;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
    public class FileItem : MonoBehaviour
    {
        public event Action<FileItem> OnSelectEvent;

        [SerializeField]
        private TextMeshProUGUI _itemName;
        [SerializeField]
        private Image _itemIcon;
        [SerializeField]
        private Button _selectButton;

        /// <summary>
        /// These public fields are read by FilesList for sorting and for reporting selections. They
        /// are hidden from the Inspector because Setup() fills them at runtime.
        /// </summary>
        [HideInInspector]
        public string fullFileName;
        [HideInInspector]
        public bool isDirectory;

        protected void Start()
        {
            _selectButton.onClick.AddListener(OnSelected);
        }

        protected void OnDestroy()
        {
            _selectButton.onClick.RemoveAllListeners();
        }

        public void Setup(string fullFileName, bool isDirectory)
        {
            this.fullFileName = fullFileName;
            _itemName.text = FileUtils.GetFileName(fullFileName);
            this.isDirectory = isDirectory;

            UIConfig uiConfig = ServiceLocator.Resolve<UIConfig>();
            // Any entry that is not a directory gets the JSON-file icon, whatever its extension.
            _itemIcon.sprite = uiConfig[isDirectory ? IconId.Folder : IconId.JsonFile];
        }

        private void OnSelected()
        {
            if (OnSelectEvent != null)
            {
                OnSelectEvent(this);
            }
        }
    }
}
