/*
 * Abstract controller for the find-and-replace tab; subclasses implement the three button actions.
 */
namespace Scripts.UI.Menus
{
	public abstract class FindAndReplaceTabController : TabController<FindAndReplaceTabView>
	{
		public abstract void OnFind();

		public abstract void OnReplaceAll();

		public abstract void OnReplace();
	}
}
