/*
 * Exercises NodeStatesManager heavily on every frame. Awake builds 100 node ids. Each Update then
 * sets all 8 states on each node, which is 800 SetState calls, and queries each pair back with 800
 * IsInState calls. It then lists the nodes for each state and removes expired states, then every
 * state, and finally clears the manager. All query results are discarded.
 */
using Scripts.MindMap.Data;
using UnityEngine;

namespace Scripts
{
    public class NodeStateTest : MonoBehaviour
    {

        /// <summary>
        /// Must be assigned before Update runs, because Update calls it without a null check.
        /// </summary>
        public NodeStatesManager StatesManager;

        private readonly string[] nodeIds = new string [100];
        private readonly LayoutNodeStateType[] states = new LayoutNodeStateType [8]
        {
            LayoutNodeStateType.IngoreFolding,
            LayoutNodeStateType.Cut,
            LayoutNodeStateType.FilteredOut,
            LayoutNodeStateType.FindTarget,
            LayoutNodeStateType.Focused,
            LayoutNodeStateType.Linking,
            LayoutNodeStateType.New,
            LayoutNodeStateType.Selected,
        };

        void Awake()
        {
            for (int i = 0; i < nodeIds.Length; i++)
            {
                // Produces ids such as "0nodeidverylong" and "99nodeidverylong".
                nodeIds [i] = i + "nodeidverylong";
            }
        }

        // Update is called once per frame
        public void Update()
        {
            //add states
            for (int i = 0; i < nodeIds.Length; i++)
            {
                for (int j = 0; j < states.Length; j++)
                {
                    StatesManager.SetState(nodeIds [i], states [j], -1f);
                }
            }

            //query states
            for (int i = 0; i < nodeIds.Length; i++)
            {
                for (int j = 0; j < states.Length; j++)
                {
                    StatesManager.IsInState(nodeIds [i], states [j]);
                }
            }

            //query nodes by state
            for (int i = 0; i < states.Length; i++)
            {
                StatesManager.GetNodesInState(states [i]);
            }

            //remove expired node states
            for (int i = 0; i < nodeIds.Length; i++)
            {
                // RemoveExpiredStates takes only the node id, so this inner loop repeats the same
                // call 8 times per node, 800 calls in all.
                for (int j = 0; j < states.Length; j++)
                {
                    StatesManager.RemoveExpiredStates(nodeIds [i]);
                }
            }
            
            //remove all node states
            for (int i = 0; i < nodeIds.Length; i++)
            {
                for (int j = 0; j < states.Length; j++)
                {
                    StatesManager.RemoveState(nodeIds [i], states [j]);
                }
            }

            //remove all states
            StatesManager.Clear();
        }
    }
}
