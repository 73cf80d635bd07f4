// Stand-in for UnityEngine.EventSystems.BaseRaycaster: the module a raycast result comes from, and its camera; enabled ones are asked by EventSystem.RaycastAll.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        /// <summary>The enabled raycasters, in the order they were enabled (Unity's RaycasterManager).</summary>
        internal static readonly List<BaseRaycaster> Enabled = new List<BaseRaycaster>();

        public abstract Camera eventCamera { get; }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable()
        {
            base.OnEnable();
            Enabled.Add(this);
        }

        protected override void OnDisable()
        {
            Enabled.Remove(this);
            base.OnDisable();
        }
    }
}
