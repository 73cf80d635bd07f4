/*
 * Serializable record of a node color's id, order value and Unity color.
 */
using System;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	[Serializable]
	public class NodeColorData
	{
		public int Id;
		public int Order;
		public Color Color;
	}
}
