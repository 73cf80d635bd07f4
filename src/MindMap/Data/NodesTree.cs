/*
 * A generic tree: NodesTree holds the root leaves, and each NodesTreeLeaf holds its data, parent,
 * depth and children. Enumerating either one walks depth-first in pre-order, each leaf before its
 * subtree, so roots A and C with A's child B yield A, B, C. Counts are recomputed by recursion on
 * every read.
 */
using System.Collections;
using System.Collections.Generic;

namespace Scripts.MindMap.Data
{
	public class NodesTree<DataType> : IEnumerable<NodesTreeLeaf<DataType>>
	{
		private readonly LinkedList<NodesTreeLeaf<DataType>> children = new LinkedList<NodesTreeLeaf<DataType>>();

		public NodesTree()
		{
		}

		public int ChildrenCount
		{
			get
			{
				int count = children.Count;
				foreach (NodesTreeLeaf<DataType> child in children)
				{
					count += child.ChildrenCount;
				}

				return count;
			}
		}

		public int RootNodesCount => children.Count;

		public NodesTreeLeaf<DataType> AddChild(DataType child)
		{
			NodesTreeLeaf<DataType> childNode = new NodesTreeLeaf<DataType>(child, null);
			children.AddLast(childNode);
			return childNode;
		}

		/// <summary>
		/// Unlike the leaf overload, this keeps the leaf's existing parent and depth.
		/// </summary>
		public void AddChild(NodesTreeLeaf<DataType> child)
		{
			children.AddLast(child);
		}

		public IEnumerable<NodesTreeLeaf<DataType>> RootNodes => children;

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<NodesTreeLeaf<DataType>> GetEnumerator()
		{
			foreach (NodesTreeLeaf<DataType> child in children)
			{
				foreach (NodesTreeLeaf<DataType> anyChild in child)
				{
					yield return anyChild;
				}
			}
		}
	}

	public class NodesTreeLeaf<DataType> : IEnumerable<NodesTreeLeaf<DataType>>
	{
		public NodesTreeLeaf<DataType> parent;
		public DataType data;
		private int depth;
		private readonly LinkedList<NodesTreeLeaf<DataType>> children = new LinkedList<NodesTreeLeaf<DataType>>();

		public NodesTreeLeaf()
		{
		}

		public NodesTreeLeaf(DataType data, NodesTreeLeaf<DataType> parent)
		{
			this.data = data;
			this.parent = parent;
			// Depth is set once from the parent here; later moves rely on the Depth setter.
			this.depth = parent != null ? parent.depth + 1 : 0;
		}

		public int ChildrenCount
		{
			get
			{
				// Counts all descendants but not the leaf itself. For A with children B and C,
				// where B has child D, A gives 2 + 1 + 0 = 3.
				int count = children.Count;
				foreach (NodesTreeLeaf<DataType> child in children)
				{
					count += child.ChildrenCount;
				}

				return count;
			}
		}

		public int Depth
		{
			get { return depth; }
			set
			{
				// Setting the depth rewrites the whole subtree, with each child one level deeper
				// than its parent.
				depth = value;
				foreach (NodesTreeLeaf<DataType> child in children)
				{
					child.Depth = value + 1;
				}
			}
		}

		public int DirectChildrenCount => children.Count;

		public NodesTreeLeaf<DataType> AddChild(DataType child)
		{
			NodesTreeLeaf<DataType> childNode = new NodesTreeLeaf<DataType>(child, this);
			children.AddLast(childNode);
			return childNode;
		}

		public void AddChild(NodesTreeLeaf<DataType> child)
		{
			children.AddLast(child);
			// Reparents the leaf and renumbers the depths through its subtree.
			child.parent = this;
			child.Depth = depth + 1;
		}

		public IEnumerable<NodesTreeLeaf<DataType>> DirectChildren => children;

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<NodesTreeLeaf<DataType>> GetEnumerator()
		{
			yield return this;
			foreach (NodesTreeLeaf<DataType> child in children)
			{
				foreach (NodesTreeLeaf<DataType> anyChild in child)
				{
					yield return anyChild;
				}
			}
		}
	}
}
