/*
 * Base class for tag tabs that end with a confirm action; CanConfirm defaults to true, so
 * subclasses override it only to gate the button.
 */
namespace Scripts.UI.Tabs
{
    public abstract class FilterByTagsTabController : TagsTabController
    {
        public virtual bool CanConfirm { get { return true; } }

        public abstract void OnConfirm();
    }
}
