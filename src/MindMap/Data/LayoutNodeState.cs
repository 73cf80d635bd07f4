/*
 * Pooled per-node layout state holding a state type and an end time, plus an enum comparer that
 * compares and hashes LayoutNodeStateType by its integer value through one shared instance.
 */
namespace Scripts.MindMap.Data
{
	public class LayoutNodeState
	{
		public LayoutNodeStateType StateType;
		public float EndTime;
	}

	public class LayoutNodeStatePool : Utils.SimplePool<LayoutNodeState>
	{
		public override void Reset(LayoutNodeState instance)
		{
			base.Reset(instance);
			instance.EndTime = -1;
		}
	}

	public class LayoutNodeStateTypeComparer : System.Collections.Generic.IEqualityComparer<LayoutNodeStateType>
	{
		public static readonly LayoutNodeStateTypeComparer Instance = new LayoutNodeStateTypeComparer();
		
		public bool Equals(LayoutNodeStateType x, LayoutNodeStateType y)
		{
			return x == y;
		}

		public int GetHashCode(LayoutNodeStateType obj)
		{
			return (int)obj;
		}
	}
}
