/*
 * When enabled, moves the shared SimpleMessage under this object, keeping its local layout values
 * because worldPositionStays is false, and activates it; logs an error if no SimpleMessage
 * resolves.
 */
using Scripts.Utils;

namespace Scripts.UI.Components
{
    public class SimpleMessagePlaceholder : CachedBehaviour
    {
        #region Unity messages

        protected void OnEnable()
        {
            var simpleMessage = ServiceLocator.Resolve<SimpleMessage>();
            if (simpleMessage == null)
            {
                Log.Error("SimpleMessage failed on " + gameObject.name);
                return;
            }

            simpleMessage.CachedTransform.SetParent(CachedTransform, false);
            simpleMessage.gameObject.SetActive(true);
        }

        #endregion
    }
}
