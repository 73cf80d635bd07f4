/*
 * On each enable, resolves the shared MindMapInput service, reparents it under this object and
 * activates it. The single input object therefore moves to whichever placeholder was enabled last.
 * If the service is missing, it logs an error and stops.
 */
using Scripts.Utils;

namespace Scripts.UI.Components
{
    public class MindMapInputPlaceholder : CachedBehaviour
    {
        protected void OnEnable()
        {
            var mindMapInput = ServiceLocator.Resolve<MindMapInput>();
            if (mindMapInput == null)
            {
                Log.Error("MindMapInput failed on "+gameObject.name);
                return;
            }

            mindMapInput.CachedTransform.SetParent(CachedTransform);
            mindMapInput.gameObject.SetActive(true);
        }
    }
}
