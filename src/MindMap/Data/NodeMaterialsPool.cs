/*
 * Lazily creates one material per node color slot, cloned from a sample and tinted with that
 * slot's branch color.
 */
using System;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	[Serializable]
	public class NodeMaterialsPool
	{
		[SerializeField]
		private Material _sample;

		private Material[] _materials;
		private MindMapColors _colors;

		public void SetColors(MindMapColors colors)
		{
			_materials = new Material[colors.NodeColorsCount];
			_colors = colors;
		}

		public Material this[int colorId]
		{
			get
			{
				// SetColors must run first. Ids wrap by the slot count, so with 10 slots, id 13
				// maps to slot 3.
				colorId %= _materials.Length;
				if (_materials[colorId] == null)
				{
					Material material = new Material(_sample);
					_materials[colorId] = material;
					material.color = _colors.GetBranchColor(colorId);
					return material;
				}
				return _materials[colorId];
			}
		}
	}
}
