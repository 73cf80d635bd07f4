/*
 * Closes the assigned MenuView when the Button on the same object is clicked, or logs an error
 * when no menu is assigned. The listener is added in Awake, and all button listeners are cleared
 * in OnDestroy.
 */
using Scripts.UI.Menus;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    /// <summary>
    /// ExecuteInEditMode makes Awake, and so the listener registration, run in the editor as well.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Button))]
    public class CloseMenuButton : MonoBehaviour
    {
        public MenuView MenuView;

        private Button _button;

        protected void Awake()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnCloseMenu);
        }

        protected void OnDestroy()
        {
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();
            }
        }

        private void OnCloseMenu()
        {
            if (MenuView != null)
            {
                MenuView.Close();
            }
            else
            {
                Log.Error("Trying to close menu, while menu is a null reference.");
            }

        }
    }
}
