/*
 * A static registry that maps types to instances and is filled in Awake. Scene components are
 * found by type and stored under that type, or under a base type when both are given. Every
 * component implementing IService is added under its own ServiceType, and the ScriptableObjects
 * set in the inspector are added under their runtime types. Resolve looks an instance up by the
 * exact type it was stored under and returns null when nothing is there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.Utils.ARCore;
using Scripts.ARCoreExtensions;
using Scripts.Input;
using Scripts.CalsaTo.GoogleDrive;
using Scripts.Cast;
using Scripts.Localization;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.MindMap.Resources;
using Scripts.MindMap;
using Scripts.Native;
using Scripts.UI;
using Scripts.UI.Popups;
using GoogleARCore;
using Scripts.UI.Menus;
using Scripts.Utils.Url;
using Scripts.Utils.Buffer;

namespace Scripts.Utils
{
    public class ServiceLocator : MonoBehaviour
    {
        [SerializeField]
        private ScriptableObject[] _scriptableObjects;

        /// <summary>
        /// Static, so the registry is shared by all instances and outlives the component; nothing
        /// here removes entries.
        /// </summary>
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        /// <summary>
        /// Order matters: the explicit registrations run first, so an IService that reports a type
        /// already in use is warned about and skipped by the checking overload.
        /// </summary>
        protected void Awake()
        {
            Register<MenusManager>();
            Register<UIConfig>();
            Register<MindMapManager>();
            Register<InputManager>();
            Register<MindMapLayoutManager>();
            Register<SceneComponents>();
            Register<NodeLinksManager>();
            Register<MindMapShareManager>();
            Register<MindMapCamera>();
            Register<PopupsManager>();
            Register<CanvasManager>();
            Register<MindMapCommander>();
            Register<DataBuffer>();
            Register<NodesSelector>();
            Register<MindMapCameraAnimations>();
            Register<MindMapColors>();

            Register<EventDispatcher>();
            Register<ApplicationManager>();
            Register<NodeFindAndReplaceManager>();
            Register<NodeFindManager>();
            Register<ARCoreManager>();
            Register<MindMapNavigationHelper>();
            Register<MindMapPositionIndicator>();
            Register<ImportImageManager>();
            Register<ScreenManager>();
            Register<IAPManager>();
            Register<PremiumFeaturesManager>();
            Register<MindMapVisualsManager>();
            Register<NodeCoresManager>();
            Register<NodeLabelScroller>();
            Register<LocalizationManager>();
            Register<UrlManager>();
            Register<GoogleCastRenderer>();
            Register<ApplicationFileCache>();
            Register<MindMapFileManager>();
            Register<PromoCodeManager>();
            Register<ScreenShotManagerBase>();
            Register<NodeStatesManager>();
            Register<GoogleDrive>();
            Register<PopupsFactory>();
            // AdMobManager is located in the scene but stored under AdsManagerBase, so callers
            // resolve it through the base type.
            Register<AdMobManager, AdsManagerBase>();
            Register<ARCoreBackgroundRenderer>();
            Register<BackgroundImagesManager>();
            // A plain object created here rather than found in the scene, registered under its
            // runtime type.
            Register(new UserConsentManager());
            // Every IService component of the scene, inactive ones too, under its ServiceType.
            foreach (var behaviour in FindObjectsOfType<MonoBehaviour>(true))
            {
                if (behaviour is IService service)
                {
                    Register(service.ServiceType, behaviour);
                }
            }

            // in Unity Editor you need to manually add it in inspector
            foreach (var scriptableObject in _scriptableObjects)
            {
                Register(scriptableObject);
            }
        }

        public static void Register<T>() where T : UnityEngine.Object
        {
            // A missing object only logs a warning, while a second registration of the same type
            // throws from Dictionary.Add.
            var service = FindObjectOfType<T>();
            if (service != null)
            {
                Services.Add(typeof(T), service);
            }
            else
            {
                Log.Warning("Failed to register service of type " + typeof(T));
            }
        }

        public static void Register<FindType, RegisterType>()
            where FindType : RegisterType
            where RegisterType : UnityEngine.Object
        {
            var service = FindObjectOfType<FindType>();

            if (service != null)
            {
                Services.Add(typeof(RegisterType), service);
            }
            else
            {
                Log.Warning("Failed to register service of type " + typeof(FindType));
            }
        }

        public static void Register(object service)
        {
            // Keyed by the runtime type, so the instance can be resolved only through that exact
            // type.
            Services.Add(service.GetType(), service);
        }

        /// <summary>
        /// The one overload that checks for duplicates: the first registration of a type wins, and
        /// later ones are only logged.
        /// </summary>
        public static void Register(Type type, UnityEngine.Object instance)
        {
            if (!Services.ContainsKey(type))
            {
                Services.Add(type, instance);
            }
            else
            {
                Log.Warning("Failed to register service of type " + type + " service is already registered.");
            }
        }

        public static void Register<T>(object instance)
        {
            // Stores the instance under T whatever its own type, so a service can be resolved
            // through an interface or base type.
            Services.Add(typeof(T), instance);
        }

        /// <summary>
        /// Returns null for unregistered types; only exact key matches count, so an object stored
        /// under its own type is not returned for its base type.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            var service = (T)null;
            var type = typeof(T);
            if (Services.ContainsKey(type))
            {
                service = (T)Services[type];
            }

            return service;
        }
    }
}
