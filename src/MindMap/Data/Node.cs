/*
 * Plain data for one mind map node, with a copy constructor that builds an independent duplicate:
 * strings are copied, collections are rebuilt, and the Edge, Font, arrow, link-target and image
 * objects are copied through their own copy constructors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	public class Node
	{
		public string Id;
		public string Text;
		public string Memo;
		public string Position;
		public bool HasCustomPosition;
		public Vector3 LocalLayoutPosition;
		public Vector3 Rotation;
		public string Link;
		public bool IsFolded;
		public int ColorId;
		public int CustomColorId = -1; // -1 means custom color not set
		public bool ShouldChildrenInheritCustomColor; 
		public List<string> Hyperlinks = new List<string>();
		public HashSet<string> Tags = new HashSet<string>(); 

		public List<ArrowLink> ArrowLinks = new List<ArrowLink>();
		public List<ArrowTarget> ArrowTargets = new List<ArrowTarget>();
		public List<LinkTarget> LinksTargets = new List<LinkTarget>();

		public Edge Edge;
		public Font Font;

		public CroppedImageData ImageData;

		public Node()
		{
		}

		public Node(Node node)
		{
			// string.Copy throws on null, so the source must have a non-null Id and Text; its
			// three arrow and link lists must also be non-null for the loops below.
			Id = string.Copy(node.Id);
			Text = string.Copy(node.Text);
			// An empty Memo, Position or Link in the source is left null in the copy, not copied
			// as an empty string.
			if (!string.IsNullOrEmpty(node.Memo))
			{
				Memo = string.Copy(node.Memo);
			}
			if (!string.IsNullOrEmpty(node.Position))
			{
				Position = string.Copy(node.Position);
			}
			if (!string.IsNullOrEmpty(node.Link))
			{
				Link = string.Copy(node.Link);
			}
			if (node.Hyperlinks != null && node.Hyperlinks.Count > 0)
			{
				foreach (string hyperlink in node.Hyperlinks)
				{
					Hyperlinks.Add(string.Copy(hyperlink));
				}	
			}
			if (node.Tags != null && node.Tags.Count > 0)
			{
				// The new set uses the default string comparer, not the source set's comparer.
				Tags = new HashSet<string>(node.Tags);
			}
			IsFolded = node.IsFolded;
			ColorId = node.ColorId;
			CustomColorId = node.CustomColorId;
			ShouldChildrenInheritCustomColor = node.ShouldChildrenInheritCustomColor;
			// Vector3 is a struct, so these assignments copy the values.
			Rotation = node.Rotation;
			HasCustomPosition = node.HasCustomPosition;
			LocalLayoutPosition = node.LocalLayoutPosition;
			if (node.Edge != null)
			{
				Edge = new Edge(node.Edge);
			}
			if (node.Font != null)
			{
				Font = new Font(node.Font);
			}
			foreach (ArrowLink arrowLink in node.ArrowLinks)
			{
				ArrowLinks.Add(new ArrowLink(arrowLink));
			}
			foreach (ArrowTarget arrowTarget in node.ArrowTargets)
			{
				ArrowTargets.Add(new ArrowTarget(arrowTarget));
			}
			foreach (LinkTarget linkTarget in node.LinksTargets)
			{
				LinksTargets.Add(new LinkTarget(linkTarget));
			}
			if (node.ImageData != null)
			{
				ImageData = new CroppedImageData(node.ImageData);
			}
		}
	}
}
