/*
 * Marker component that registers with the service locator under its own runtime type.
 * RequireComponent makes Unity add the drag, pinch and scroll camera components wherever it is
 * attached.
 */
using Scripts.MindMap;
using Scripts.MindMap.Input;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    [RequireComponent(
        typeof(CameraDrag),
        typeof(CameraPinch),
        typeof(CameraScroll)
         )]
    public class MindMapInput : CachedBehaviour, IService
    {
        public System.Type ServiceType
        {
            get
            {
                return GetType();
            }
        }
    }
}
