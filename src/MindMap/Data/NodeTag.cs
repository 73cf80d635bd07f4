/*
 * Plain pair of a tag name and a reference count.
 */
namespace Scripts.MindMap.Data
{
	public class NodeTag {
		public string Name;
		public int ReferencesCount;
	}
}
