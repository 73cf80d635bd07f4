/*
 * Tracks temporary layout states per node in two indexes kept in step: one maps a state type to
 * the set of node ids in that state, the other maps a node id to its states by type. State objects
 * and per-node dictionaries come from pools and go back when removed, and a node's entry is
 * dropped once its last state goes. A state with a positive end time expires when
 * RemoveExpiredStates runs for that node at or after that time.
 */
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	public class NodeStatesManager : MonoBehaviour
	{
		/// <summary>
		/// Both type-keyed collections use the same comparer, so the two indexes agree on which
		/// state types are equal.
		/// </summary>
		private readonly Dictionary<LayoutNodeStateType, HashSet<string>> _nodesIdsByStateTypeDictionary = new Dictionary<LayoutNodeStateType, HashSet<string>>(LayoutNodeStateTypeComparer.Instance);
		private readonly Dictionary<string, Dictionary<LayoutNodeStateType, LayoutNodeState>> _nodeIdToStatesListDictionary = new Dictionary<string, Dictionary<LayoutNodeStateType, LayoutNodeState>>();
		private readonly LayoutNodeStatePool _layoutNodeStatePool = new LayoutNodeStatePool();
		private readonly DictionaryPool<LayoutNodeStateType, LayoutNodeState> _statesDictionaryPool = new DictionaryPool<LayoutNodeStateType, LayoutNodeState>() {Comparer = LayoutNodeStateTypeComparer.Instance };
		private readonly List<LayoutNodeStateType> _statesTypeList = new List<LayoutNodeStateType>(10);

		/// <summary>
		/// Returns the live set, creating and registering an empty one on first request. Any change
		/// a caller makes to it changes the index.
		/// </summary>
		public HashSet<string> GetNodesInState(LayoutNodeStateType stateType)
		{
			HashSet<string> nodesInState;
			if (!_nodesIdsByStateTypeDictionary.TryGetValue(stateType, out nodesInState))
			{
				nodesInState = new HashSet<string>();
				_nodesIdsByStateTypeDictionary[stateType] = nodesInState;
			}
			return nodesInState;
		}

		/// <summary>
		/// Checks the per-node dictionary, not the per-type set.
		/// </summary>
		public bool IsInState(string nodeId, LayoutNodeStateType stateType)
		{
			Dictionary<LayoutNodeStateType, LayoutNodeState> layoutNodeStateStatesList = GetNodeStates(nodeId);
			return layoutNodeStateStatesList != null && layoutNodeStateStatesList.ContainsKey(stateType);
		}

		public LayoutNodeState GetNodeState(string nodeId, LayoutNodeStateType stateType)
		{
			Dictionary<LayoutNodeStateType, LayoutNodeState> layoutNodeStateStatesList = GetNodeStates(nodeId);
			if (layoutNodeStateStatesList == null)
			{
				return null;
			}
			LayoutNodeState layoutNodeState;
			return layoutNodeStateStatesList.TryGetValue(stateType, out layoutNodeState) ? layoutNodeState : null;
		}

		/// <summary>
		/// The default end time of -1 never expires, because RemoveExpiredStates only removes
		/// states with a positive end time.
		/// </summary>
		public void SetState(string nodeId, LayoutNodeStateType stateType, float endTime = -1)
		{
			LayoutNodeState nodeState = _layoutNodeStatePool.Borrow();
			nodeState.StateType = stateType;
			nodeState.EndTime = endTime;
			SetState(nodeId, nodeState);
		}

		public void RemoveExpiredStates(string nodeId)
		{
			Dictionary<LayoutNodeStateType, LayoutNodeState> layoutNodeStates = GetNodeStates(nodeId);
			if (layoutNodeStates == null)
			{
				return;
			}

			// Expired types are gathered in a reused list first, because removing from the
			// dictionary while enumerating it would throw. For example, a state with EndTime 5.0
			// is removed when Time.time is 5.2.
			_statesTypeList.Clear();
			foreach (KeyValuePair<LayoutNodeStateType, LayoutNodeState> layoutNodeState in layoutNodeStates)
			{
				if (layoutNodeState.Value.EndTime > 0 && layoutNodeState.Value.EndTime <= Time.time)
				{
					_statesTypeList.Add(layoutNodeState.Value.StateType);
				}
			}

			for (int i = 0; i < _statesTypeList.Count; i++)
			{
				LayoutNodeStateType layoutNodeStateType = _statesTypeList[i];
				RemoveState(nodeId, layoutNodeStateType);
			}
		}

		public void RemoveState(string nodeId, LayoutNodeStateType stateType)
		{
			Dictionary<LayoutNodeStateType, LayoutNodeState> layoutNodeStates;
			// A node with no states returns here without touching the per-type set.
			if (!_nodeIdToStatesListDictionary.TryGetValue(nodeId, out layoutNodeStates))
			{
				return;
			}

			LayoutNodeState layoutNodeState;
			if (layoutNodeStates.TryGetValue(stateType, out layoutNodeState))
			{
				_layoutNodeStatePool.Return(layoutNodeState);
				layoutNodeStates.Remove(stateType);
			}

			// Removing the last state drops the node's entry and returns its dictionary to the
			// pool, so GetNodeStates reports null for that node again.
			if (layoutNodeStates.Count == 0)
			{
				_nodeIdToStatesListDictionary.Remove(nodeId);
				_statesDictionaryPool.Return(layoutNodeStates);
			}

			HashSet<string> nodesInState = GetNodesInState(stateType);
			nodesInState.Remove(nodeId);
		}

		public void RemoveStateFromAllNodes(LayoutNodeStateType stateType)
		{
			HashSet<string> nodesInState = GetNodesInState(stateType);
			// Works on the per-node dictionaries directly instead of calling RemoveState, which
			// would remove from this set while it is being enumerated. The set is cleared once,
			// afterwards.
			foreach (string nodeId in nodesInState)
			{
				Dictionary<LayoutNodeStateType, LayoutNodeState> layoutNodeStates;
				if (!_nodeIdToStatesListDictionary.TryGetValue(nodeId, out layoutNodeStates))
				{
					continue;
				}
				LayoutNodeState layoutNodeState;
				if (layoutNodeStates.TryGetValue(stateType, out layoutNodeState))
				{
					_layoutNodeStatePool.Return(layoutNodeState);
					layoutNodeStates.Remove(stateType);
				}

				if (layoutNodeStates.Count == 0)
				{
					_nodeIdToStatesListDictionary.Remove(nodeId);
					_statesDictionaryPool.Return(layoutNodeStates);
				}
			}
			nodesInState.Clear();
		}

		private Dictionary<LayoutNodeStateType, LayoutNodeState> GetNodeStates(string nodeId)
		{
			Dictionary<LayoutNodeStateType, LayoutNodeState> layoutNodeStates;
			_nodeIdToStatesListDictionary.TryGetValue(nodeId, out layoutNodeStates);
			return layoutNodeStates;
		}

		public void Clear()
		{
			// Per-type sets are emptied but kept, so references handed out earlier by
			// GetNodesInState stay valid and become empty.
			foreach (KeyValuePair<LayoutNodeStateType, HashSet<string>> keyValuePair in _nodesIdsByStateTypeDictionary)
			{
				 keyValuePair.Value.Clear();
			}

			foreach (KeyValuePair<string, Dictionary<LayoutNodeStateType, LayoutNodeState>> keyValuePair in _nodeIdToStatesListDictionary)
			{
				foreach (KeyValuePair<LayoutNodeStateType, LayoutNodeState> layoutNodeState in keyValuePair.Value)
				{
					_layoutNodeStatePool.Return(layoutNodeState.Value);
				}	
				_statesDictionaryPool.Return(keyValuePair.Value);
			}	
			_nodeIdToStatesListDictionary.Clear();
		}

		private void SetState(string nodeId, LayoutNodeState nodeState)
		{
			Dictionary<LayoutNodeStateType, LayoutNodeState> layoutNodeStates = GetOrCreateNodeStates(nodeId);
			//Remove if already exists
			LayoutNodeState existingNodeState;
			// Setting a type the node already has replaces the old state and returns it to the
			// pool, so each node holds at most one state per type.
			if (layoutNodeStates.TryGetValue(nodeState.StateType, out existingNodeState))
			{
				layoutNodeStates.Remove(nodeState.StateType);
				_layoutNodeStatePool.Return(existingNodeState);
			}

			HashSet<string> nodesInState = GetNodesInState(nodeState.StateType);
			if (!nodesInState.Contains(nodeId))
			{
				nodesInState.Add(nodeId);
			}
		
			layoutNodeStates[nodeState.StateType] = nodeState;
		}

		private Dictionary<LayoutNodeStateType, LayoutNodeState> GetOrCreateNodeStates(string nodeId)
		{
			Dictionary<LayoutNodeStateType, LayoutNodeState> layoutNodeStates;
			if (!_nodeIdToStatesListDictionary.TryGetValue(nodeId, out layoutNodeStates))
			{
				layoutNodeStates = _statesDictionaryPool.Borrow();
				_nodeIdToStatesListDictionary[nodeId] = layoutNodeStates;
			}
			return layoutNodeStates;
		}
	}
}
