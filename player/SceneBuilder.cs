// The engine's part of loading the app's scene: creates the scene's objects in code, fills their serialized
// fields, sets the settings the jobs need, then activates everything in scene order (ServiceLocator first).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Scripts.CalsaTo.Billing;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>What a built scene gives access to; services are reached through ServiceLocator as the app does.</summary>
    public sealed class BuiltScene
    {
        internal BuiltScene(GameObject[] roots, GameObject prefabs, Camera camera, Canvas canvas)
        {
            Roots = roots;
            Prefabs = prefabs;
            Camera = camera;
            Canvas = canvas;
        }

        /// <summary>The scene's root objects, in scene order.</summary>
        public GameObject[] Roots { get; }

        /// <summary>Holds the (inactive) prefabs the pools and spawners instantiate.</summary>
        public GameObject Prefabs { get; }

        public Camera Camera { get; }
        public Canvas Canvas { get; }

        public MenusManager MenusManager => Get<MenusManager>();
        public PopupsManager PopupsManager => Get<PopupsManager>();

        public T Get<T>() where T : class
        {
            return ServiceLocator.Resolve<T>();
        }

        /// <summary>A component of the scene, inactive ones too (views, placeholders...).</summary>
        public T Find<T>() where T : Component
        {
            foreach (GameObject root in Roots)
            {
                T found = root.GetComponentInChildren<T>(true);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public static class SceneBuilder
    {
        /// <summary>Where the scene's data files (src/Assets) were copied.</summary>
        public static string AssetsFolder = Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Plays Unity's domain reload and scene load: destroys the previous scene, empties ServiceLocator's
        /// registry, builds the scene and activates it (Awake/OnEnable now, Start on the first frame).</summary>
        public static BuiltScene Build()
        {
            EngineLoop.ResetScene();
            var services = (IDictionary)typeof(ServiceLocator).GetField("Services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            services.Clear();
            // The close clips of the animated views end with this event.
            Animator.RegisterAnimationEvent("Close", "OnCloseAnimationFinished");
            return new SceneComposer().Compose();
        }
    }

    internal sealed class SceneComposer
    {
        private readonly GameObject _loader;
        private readonly GameObject _prefabs;
        private readonly SceneFiller _filler;
        private readonly List<GameObject> _roots = new List<GameObject>();
        private readonly List<Component> _created = new List<Component>();

        private static readonly Dictionary<string, Type> PoolItems = new Dictionary<string, Type>
        {
            { "NodeLinksManager.linksPool", typeof(NodeLink) },
            { "MindMapVisualsManager._pool", typeof(TreeView) },
            { "NodeCoresManager._nodeCoresPool", typeof(NodeCore) },
            { "MindMapPositionIndicator._indicatorsPool", typeof(Scripts.UI.MindMapPositionMarker) },
            { "MindMapsListMenuView._mapItemsPool", typeof(MindMapItem) },
            { "FilesList.pool", typeof(FileItem) },
            { "ShareMenuView._optionsPool", typeof(ShareOptionItem) },
            { "SelectMindMapBackgroundPanelView._itemsPool", typeof(Scripts.UI.Components.SelectBackgroundItem) },
            { "MindMapBackgroundSelectionItem._selectButtonsPool", typeof(Scripts.UI.Components.SelectBackgroundItemButton) },
            { "SelectionItem._selectButtonsPool", typeof(Scripts.UI.Components.SelectItemButton) },
            { "MindMapPopupView._buttonsPool", typeof(Scripts.UI.Components.MindMapPopupButton) },
            { "MindMapPopupView._selectionsPool", typeof(Scripts.UI.Components.SelectionItem) },
            { "ImportedImagesPopupView._importedImageItemsPool", typeof(ImportedImageItem) },
            { "OutlineEditPopupView._nodeItemsPool", typeof(OutlineNodeItem) },
            { "CastDevicesPopupView._gameObjectPool", typeof(CastDeviceItem) },
            { "SelectNodeCustomColorMenuView._colorItems", typeof(ColorItem) },
            { "PremiumFeaturesPopupView._featureItemsPool", typeof(PremiumFeatureItem) },
            { "PremiumFeaturesPopupView._buttonsPool", typeof(Scripts.UI.Components.SelectButton) },
            { "DynamicRadialPopupView._buttonsPool", typeof(RadialButton) },
            { "DropDownPopupView._buttonsPool", typeof(DropDownPopupButton) },
            { "TagsTabView._tagItemsPool", typeof(TagItem) }
        };

        public SceneComposer()
        {
            _loader = new GameObject("Scene");
            _loader.SetActive(false);
            _prefabs = new GameObject("Prefabs");
            _prefabs.SetActive(false);
            _filler = new SceneFiller(_prefabs.transform, PoolItemType, SetupPrefab);
        }

        private static Type PoolItemType(Component owner, FieldInfo field)
        {
            var elementsManager = owner as NodeVisualElementsManager;
            if (elementsManager != null)
            {
                return elementsManager.VisualElementType;
            }
            Type type;
            if (!PoolItems.TryGetValue(field.DeclaringType.Name + "." + field.Name, out type))
            {
                Debug.LogWarning("[Player] No prefab known for pool " + owner.GetType().Name + "." + field.Name);
            }
            return type;
        }

        /// <summary>The parts of a prefab beyond its main component and references.</summary>
        private static void SetupPrefab(GameObject prefab)
        {
            if (prefab.GetComponent<NodeCore>() != null)
            {
                prefab.layer = LayerMask.NameToLayer("Mind Map Element");
                // NodeCore's trigger messages: a trigger sphere on a kinematic body.
                var sphere = prefab.AddComponent<SphereCollider>();
                sphere.radius = 0.5f;
                sphere.isTrigger = true;
                prefab.AddComponent<Rigidbody>().isKinematic = true;
            }
            var link = prefab.GetComponent<NodeLink>();
            if (link != null)
            {
                // A line faded in and out at both ends: the link moves the two inner alpha keys.
                var gradient = new Gradient();
                gradient.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                    new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.25f), new GradientAlphaKey(1f, 0.75f), new GradientAlphaKey(0f, 1f) });
                link.LinkRenderer.colorGradient = gradient;
                link.LinkRenderer.widthMultiplier = 0.05f;
            }
        }

        private GameObject Root(string name, bool rectTransform = false)
        {
            GameObject root = SceneFiller.NewObject(name, _loader.transform, rectTransform);
            _roots.Add(root);
            return root;
        }

        /// <summary>Adds a scene component on its own object (or the given one) and makes it the scene's object of its type.</summary>
        private Component Add(Type type, GameObject on = null, Transform parent = null)
        {
            if (on == null)
            {
                on = parent == null ? Root(type.Name, SceneFiller.IsUiType(type)) : SceneFiller.NewObject(type.Name, parent, true);
            }
            Component component = on.GetComponent(type) ?? on.AddComponent(type);
            _filler.AddSceneObject(component);
            _created.Add(component);
            return component;
        }

        private T Add<T>(GameObject on = null, Transform parent = null) where T : Component
        {
            return (T)Add(typeof(T), on, parent);
        }

        public BuiltScene Compose()
        {
            // ServiceLocator first: its Awake registers the scene's services before anyone resolves them.
            var serviceLocator = Add<ServiceLocator>();
            SceneSettings.Set(serviceLocator, "_scriptableObjects", new ScriptableObject[] { SceneSettings.UiColors() });

            var cameraObject = Root("Main Camera");
            cameraObject.tag = "MainCamera";
            var camera = cameraObject.AddComponent<Camera>();
            _filler.AddSceneObject(camera, typeof(Camera));
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);

            var canvasObject = Root("Canvas", true);
            var canvas = canvasObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvasObject.AddComponent<CanvasScaler>();
            canvasObject.AddComponent<GraphicRaycaster>();
            Root("EventSystem").AddComponent<EventSystem>();

            // The classes ServiceLocator registers by type, in its order.
            foreach (Type type in SceneSettings.RegisteredTypes)
            {
                if (type == typeof(Scripts.ARCoreExtensions.MindMapCamera) || type == typeof(Scripts.MindMap.MindMapCameraAnimations) ||
                    type == typeof(MindMapNavigationHelper) || type == typeof(GoogleARCore.ARCoreBackgroundRenderer))
                {
                    Add(type, cameraObject);
                }
                else if (type == typeof(Scripts.UI.CanvasManager))
                {
                    Add(type, canvasObject);
                }
                else if (type == typeof(MenusManager) || type == typeof(PopupsManager) || SceneFiller.IsUiType(type))
                {
                    Add(type, null, canvasObject.transform);
                }
                else
                {
                    Add(type);
                }
            }

            // MindMapNavigationHelper's frustum volume: a convex trigger mesh.
            var frustum = cameraObject.GetComponent<MeshCollider>();
            frustum.convex = true;
            frustum.isTrigger = true;

            // Every IService component, and the handlers and components nothing resolves but the scene holds.
            foreach (Type type in SceneFiller.AppAssembly.GetTypes().Where(IsSceneService).OrderBy(t => t.FullName, StringComparer.Ordinal)
                         .Concat(SceneSettings.OtherSceneTypes))
            {
                if (_created.Any(c => c.GetType() == type))
                {
                    continue;
                }
                // The rate prompt's Awake reads the session count that ApplicationManager's Awake has just raised, so it
                // wakes after it: not under the canvas, which wakes first.
                Add(type, null, SceneFiller.IsUiType(type) && type != typeof(Scripts.UI.ShowRateAppController) ? canvasObject.transform : null);
            }

            BuildViews<MenuView>(Resolve<MenusManager>(), "_views", view => ((MenuView)view).MenuType.ToString());
            BuildViews<PopupView>(Resolve<PopupsManager>(), "_views", view => ((PopupView)view).PopupType.ToString());
            // The edit menu holds the arrows to the trees off screen.
            Add<Scripts.UI.MindMapPositionIndicatorContainerSetter>(null, Resolve<EditMindMapMenuView>().transform);

            SceneSettings.Apply(this, camera);
            foreach (Component component in _created.ToArray())
            {
                _filler.FillObject(component.gameObject);
            }
            ConnectVoiceInputs(_loader, _prefabs);
            SceneSettings.AddTagRows(_loader, _prefabs);
            SceneSettings.AttachInputActionPanel(_loader, _prefabs);
            SceneSettings.ConnectOutline(this);
            SceneSettings.SetTapReach(camera, _loader);

            // Scene load: every object is in place and active before the first Awake runs, in scene order.
            _loader.SetActive(true);
            foreach (GameObject root in _roots)
            {
                root.transform.SetParent(null, true);
            }
            UnityEngine.Object.DestroyImmediate(_loader);
            return new BuiltScene(_roots.ToArray(), _prefabs, camera, canvas);
        }

        /// <summary>A voice input button fills the text field of the view that holds it, not the blank one the filler gave it.</summary>
        private static void ConnectVoiceInputs(params GameObject[] roots)
        {
            foreach (var voiceInput in roots.SelectMany(root => root.GetComponentsInChildren<Scripts.UI.Components.VoiceInputButton>(true)))
            {
                foreach (MonoBehaviour holder in voiceInput.transform.parent.GetComponents<MonoBehaviour>())
                {
                    FieldInfo field = holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(f => f.FieldType == typeof(Scripts.CalsaTo.MobileInputKeyboard.InputFieldWithCustomKeyboard));
                    if (field != null)
                    {
                        SceneSettings.Set(voiceInput, "_inputToFill", field.GetValue(holder));
                    }
                }
            }
        }

        private static bool IsSceneService(Type type)
        {
            return typeof(IService).IsAssignableFrom(type) && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract &&
                   !type.IsGenericTypeDefinition && !SceneSettings.NotInScene.Contains(type);
        }

        internal T Resolve<T>() where T : Component
        {
            return (T)_created.First(c => c is T);
        }

        internal SceneFiller Filler => _filler;

        /// <summary>One view per menu or popup type: every concrete view class of the build, and one per type for the
        /// classes whose type is an inspector value.</summary>
        private void BuildViews<TView>(Component manager, string field, Func<Component, string> typeOf) where TView : Component
        {
            var views = new List<TView>();
            var types = new HashSet<string>();
            foreach (Type type in SceneFiller.AppAssembly.GetTypes().Where(t => typeof(TView).IsAssignableFrom(t) && !t.IsAbstract)
                         .OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                if (SceneSettings.NotInScene.Contains(type))
                {
                    continue;
                }
                Popups[] variants;
                if (!SceneSettings.ViewVariants.TryGetValue(type, out variants))
                {
                    variants = new Popups[] { Popups.None };
                }
                foreach (Popups variant in variants)
                {
                    GameObject viewObject = SceneFiller.NewObject(type.Name, manager.transform, true);
                    var view = (TView)viewObject.AddComponent(type);
                    if (variant != Popups.None)
                    {
                        SceneSettings.Set(view, "_popupType", variant);
                        viewObject.name = type.Name + " " + variant;
                    }
                    if (!types.Add(typeOf(view)))
                    {
                        Debug.LogWarning("[Player] A second view for " + typeOf(view) + ": " + type.Name + " left out");
                        UnityEngine.Object.DestroyImmediate(viewObject);
                        continue;
                    }
                    SceneSettings.AddPlaceholders(viewObject, type);
                    _created.Add(view);
                    views.Add(view);
                }
            }
            SceneSettings.Set(manager, field, ToTypedArray(manager, field, views));
        }

        private static object ToTypedArray<TView>(Component manager, string field, List<TView> views)
        {
            Type elementType = SceneSettings.FieldOf(manager.GetType(), field).FieldType.GetElementType();
            Array array = Array.CreateInstance(elementType, views.Count);
            for (int i = 0; i < views.Count; i++)
            {
                array.SetValue(views[i], i);
            }
            return array;
        }
    }
}
