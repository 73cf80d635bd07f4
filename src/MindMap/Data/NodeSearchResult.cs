/*
 * Holds a node id with the start index and length of each regex match found for it.
 */
using System.Text.RegularExpressions;

namespace Scripts.MindMap.Data
{
	public class NodeSearchResult
	{
		public string NodeId;
		public NodeSearchMatch[] Matches;
	}

	public class NodeSearchMatch
	{
		public int Index;
		public int Length;
		public NodeSearchMatch(Match match)
		{
			Index = match.Index;
			Length = match.Length;
		}
	}
}
