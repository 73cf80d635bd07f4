using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
	/// <summary>
    /// Starts creation of new mind map.
	/// </summary>
	public class FirstTimeFlowTransition : MonoBehaviour
	{
	    [SerializeField]
	    private string _newMindMapName;

	    private MindMapManager _mindMapManager;

        /// <summary>
        /// A map is created and opened automatically only on the first run, and only when the app
        /// was not opened with content.
        /// </summary>
        protected void Start()
	    {
	        _mindMapManager = ServiceLocator.Resolve<MindMapManager>();

            // if this the first time. 
            // OR no app content call (super application)
            if (UserSaveDataManager.FirstTimeFlowTimes == 0 && !NativeUtils.IsApplicationOpeningContent)
            {
                var data = _mindMapManager.CreateNewMap(_newMindMapName);
                if (data != null)
                {
                    _mindMapManager.OpenMap(data);
                }
            }
	    }
    }
}
