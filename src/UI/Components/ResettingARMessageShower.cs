/*
 * Shows a localized message while the AR manager restarts. The restart-coming event sets a flag
 * and shows the message, and the restart-done event clears that flag. Handlers are attached only
 * while this component is enabled.
 */
using Scripts.Utils;
using Scripts.Utils.ARCore;
using UnityEngine;

namespace Scripts.UI.Components
{
public class ResettingARMessageShower : MonoBehaviour
{
    [SerializeField]
    private string _messageLocalizationKey;

    private SimpleMessage _simpleMessage;
    private ARCoreManager _arCoreManager;
    private bool _isMessageShown;

    private void Awake()
    {
        _simpleMessage = ServiceLocator.Resolve<SimpleMessage>();
        _arCoreManager = ServiceLocator.Resolve<ARCoreManager>();
    }

    private void OnEnable()
    {
        _arCoreManager.OnBeforeARCoreRestartEvent += OnBeforeArCoreRestarted;
        _arCoreManager.OnARCoreRestartedEvent += OnArCoreRestarted;
    }

    private void OnDisable()
    {
        _arCoreManager.OnBeforeARCoreRestartEvent -= OnBeforeArCoreRestarted;
        _arCoreManager.OnARCoreRestartedEvent -= OnArCoreRestarted;
    }

    private void OnArCoreRestarted()
    {
        _isMessageShown = false;
    }

    private void OnBeforeArCoreRestarted()
    {
        _isMessageShown = true;
        // SimpleMessage is handed ShouldHideMessage, which returns true only once
        // OnArCoreRestarted has cleared the flag.
        _simpleMessage.Show(_messageLocalizationKey, ShouldHideMessage);
    }

    private bool ShouldHideMessage()
    {
        return !_isMessageShown;
    }
}
}
