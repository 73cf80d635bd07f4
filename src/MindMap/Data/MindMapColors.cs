/*
 * Scene component holding the mind map's inspector-set colors: branch colors looked up by id, plus
 * read-only label text and node highlight colors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	public class MindMapColors : MonoBehaviour
	{
		public NodeColorData[] NodeColors => _nodeColors;
		public int NodeColorsCount => _nodeColors.Length;
		
		[SerializeField]
		private NodeColorData[] _nodeColors;

		[Header("Node Text Colors")]
		[SerializeField]
		private Color _labelTextNormal;
		[SerializeField]
		private Color _labelTextFindResultHighlight;
		[SerializeField]
		private Color _labelTextSelectedHighlight;
		
		[Header("Node Highlight Effects")]
		[SerializeField]
		private Color _nodeCutColor;
		[SerializeField]
		private Color _nodeSelectedColor;
		[SerializeField]
		private Color _nodeLinkingColor;
		[SerializeField]
		private Color _nodeSearchResultColor;
		[SerializeField]
		private Color _NewNodeColor;
		[SerializeField]
		private Color _rootNodeHighlightColor;

		[Header("Node Highlight Effects")]
		[SerializeField]
		private Color _filteredOutNodeLinkColor;

		private readonly Dictionary<int, NodeColorData> _nodeColorsById = new Dictionary<int, NodeColorData>();
		
		public Color LabelTextNormal => _labelTextNormal;
		public Color LabelTextFindResultHighlight => _labelTextFindResultHighlight;
		public Color LabelTextSelectedHighlight => _labelTextSelectedHighlight;
		public Color NodeCutColor => _nodeCutColor;
		public Color NodeSelectedColor => _nodeSelectedColor;
		public Color NodeLinkingColor => _nodeLinkingColor;
		public Color NodeSearchResultColor => _nodeSearchResultColor;
		public Color NewNodeColor => _NewNodeColor;
		public Color RootNodeHighlightColor => _rootNodeHighlightColor;
		public Color FilteredOutNodeLinkColor => _filteredOutNodeLinkColor;
		
		protected void Awake()
		{
			// Built once in Awake; if an Id repeats, the last entry wins.
			foreach (NodeColorData colorData in _nodeColors)
			{
				_nodeColorsById[colorData.Id] = colorData;
			}
		}

		public void Clear()
		{
		}

		/// <summary>
		/// An unknown id returns white instead of failing.
		/// </summary>
		public Color GetBranchColor(int colorId)
		{
			return _nodeColorsById.TryGetValue(colorId, out var color) ? color.Color : Color.white;
		}
	}
}
