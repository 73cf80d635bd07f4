/*
 * Mind map document: its version, name, node tree and background image.
 */
namespace Scripts.MindMap.Data
{
	public class Map
	{
		public string Version;
		public string Name;
		public NodesTree<Node> NodesTree = new NodesTree<Node>();
		public EmbeddedImageData BackgroundImage = new EmbeddedImageData();
	}
}
