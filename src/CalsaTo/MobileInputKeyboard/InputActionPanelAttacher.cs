/*
 * Connects one input field to the shared action panel, which is resolved through the service
 * locator. Selecting the field attaches it, together with its own action buttons and scrollbars as
 * extra dispatchers. Deselecting or disabling the field detaches it. The panel ignores detach
 * requests from any field other than the attached one, so switching fields works whichever of the
 * deselect and select events arrives first.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utils;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    [RequireComponent(typeof(InputFieldWithCustomKeyboard))]
    public class InputActionPanelAttacher : MonoBehaviour
    {
        public InputActionButton[] InputActionButtons;
        public InputScrollbar[] Scrollbars;

        private InputFieldWithCustomKeyboard _inputField;
        private InputActionPanel _inputActionPanel;
        private ISelectableEventsDispatcher[] _dispatchers;

        private void Awake()
        {
            _inputField = GetComponent<InputFieldWithCustomKeyboard>();
            _inputField.onSelect.AddListener(OnInputFieldSelected);
            _inputField.onDeselect.AddListener(OnInputFieldDeselected);

            _inputActionPanel = ServiceLocator.Resolve<InputActionPanel>();

            // Buttons fill the first slots and scrollbars the rest. For example, 2 buttons and 3
            // scrollbars take indices 0 to 1 and 2 to 4.
            _dispatchers = new ISelectableEventsDispatcher[InputActionButtons.Length + Scrollbars.Length];

            int i = 0;
            for (; i < InputActionButtons.Length; i++)
            {
                _dispatchers[i] = InputActionButtons[i];
            }

            for (int j = 0; j < Scrollbars.Length; j++)
            {
                _dispatchers[i + j] = Scrollbars[j];
            }
        }

        private void OnDisable()
        {
            _inputActionPanel.Detach(_inputField);
        }
        
        private void OnInputFieldDeselected(string arg0)
        {
            _inputActionPanel.Detach(_inputField);
        }

        private void OnInputFieldSelected(string arg0)
        {
            _inputActionPanel.Attach(_inputField, _dispatchers);
        }
    }
}
