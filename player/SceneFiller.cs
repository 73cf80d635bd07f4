// The engine's part of loading serialized data: fills the serialized fields of the scene's components as the
// scene file would, giving each component reference a blank GameObject carrying that component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// Keeps three caches that last as long as the instance: scene-wide components by type, one
    /// prefab per component type and one blank asset per type. Callers register scene objects with
    /// AddSceneObject before calling FillObject, so that references resolve to them instead of to
    /// new children. Each generated child or nested serializable object raises the depth, and
    /// MaxDepth stops the recursion.
    /// </summary>
    internal sealed class SceneFiller
    {
        /// <summary>
        /// A chain of generated objects or nested serializable classes stops at depth 6. A
        /// reference met there stays null, and a nested object met there is not filled.
        /// </summary>
        private const int MaxDepth = 6;
        /// <summary>
        /// DeclaredOnly is needed because SerializedFields walks the base types itself; without it,
        /// inherited fields would be returned once per level.
        /// </summary>
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly Assembly AppAssembly = typeof(ServiceLocator).Assembly;

        /// <summary>Fields the app assigns at run time although the inspector shows them; the scene left them empty.</summary>
        private static readonly HashSet<string> RuntimeFields = new HashSet<string>
        {
            "NodeCore.Parent", "NodeCore.Tree", "NodeLink.FromCore", "NodeLink.ToCore", "FocusOnNodeBase.Node",
            "FocusOnTargetAnimation.FocusTarget", "LockOnTargetAnimation.LockTarget", "ServiceLocator._scriptableObjects"
        };

        private readonly Dictionary<Type, Component> _sceneObjects = new Dictionary<Type, Component>();
        /// <summary>
        /// Maps each component type to its prefab, so pools of the same item type share one prefab.
        /// </summary>
        private readonly Dictionary<Type, GameObject> _prefabs = new Dictionary<Type, GameObject>();
        private readonly Dictionary<Type, Object> _blankAssets = new Dictionary<Type, Object>();
        private readonly Transform _prefabsRoot;
        /// <summary>
        /// Gives the item type of a pool field; a null result means the pool gets an empty
        /// placeholder prefab.
        /// </summary>
        private readonly Func<Component, FieldInfo, Type> _poolItemType;
        private readonly Action<GameObject> _prefabSetup;

        public SceneFiller(Transform prefabsRoot, Func<Component, FieldInfo, Type> poolItemType, Action<GameObject> prefabSetup)
        {
            _prefabsRoot = prefabsRoot;
            _poolItemType = poolItemType;
            _prefabSetup = prefabSetup;
        }

        /// <summary>A scene-wide object: references of its type (or an app base type of it) point at it.</summary>
        public void AddSceneObject(Component component, Type asType = null)
        {
            // An explicit type replaces any earlier entry for that type.
            if (asType != null)
            {
                _sceneObjects[asType] = component;
                return;
            }
            // The walk registers the concrete type and each of its app base classes, and stops at
            // the first engine or system type. The first component registered for a type keeps it,
            // so a later subclass does not take over a base-type slot.
            for (Type type = component.GetType(); type != null && type.Assembly == AppAssembly; type = type.BaseType)
            {
                if (!_sceneObjects.ContainsKey(type))
                {
                    _sceneObjects[type] = component;
                }
            }
        }

        public static GameObject NewObject(string name, Transform parent, bool rectTransform)
        {
            var gameObject = new GameObject(name);
            if (rectTransform)
            {
                gameObject.AddComponent<RectTransform>();
            }
            if (parent != null)
            {
                // worldPositionStays is false, so the new object keeps its local defaults under
                // the parent.
                gameObject.transform.SetParent(parent, false);
            }
            return gameObject;
        }

        public static bool IsUiType(Type type)
        {
            // Types in the global namespace have a null namespace; the empty string keeps
            // StartsWith from throwing.
            string ns = type.Namespace ?? string.Empty;
            // && binds tighter than ||, so a TMPro type counts only when its name also ends in
            // "UGUI".
            return typeof(UIBehaviour).IsAssignableFrom(type) || type == typeof(RectTransform) || type == typeof(Canvas) ||
                   type == typeof(CanvasGroup) || ns.StartsWith("TMPro") && type.Name.EndsWith("UGUI") ||
                   ns.StartsWith("Scripts.UI") || ns.StartsWith("Scripts.CalsaTo.MobileInputKeyboard");
        }

        /// <summary>Fills every app component on the object, as the scene data would.</summary>
        public void FillObject(GameObject gameObject, int depth = 0)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                // Only app scripts are filled; engine components keep their own defaults.
                if (behaviour.GetType().Assembly == AppAssembly)
                {
                    Fill(behaviour, behaviour, depth);
                }
            }
        }

        /// <summary>A prefab: an inactive-parented object with its component built and filled like a scene object, then
        /// given the parts the references do not make.</summary>
        public GameObject Prefab(Type componentType)
        {
            GameObject prefab;
            if (_prefabs.TryGetValue(componentType, out prefab))
            {
                return prefab;
            }
            // The prefab hangs under the prefabs root and takes that root's active state.
            prefab = NewObject(componentType.Name, _prefabsRoot, IsUiType(componentType));
            // The prefab is cached before it is filled, so a pool of the same item type reached
            // during the fill gets this prefab instead of building it again.
            _prefabs[componentType] = prefab;
            prefab.AddComponent(componentType);
            // Prefab contents start at depth 1, one level below scene objects.
            FillObject(prefab, 1);
            // The setup runs after the fill, so the references it uses (such as a renderer field)
            // are already set.
            _prefabSetup(prefab);
            return prefab;
        }

        public T Prefab<T>() where T : Component
        {
            return Prefab(typeof(T)).GetComponent<T>();
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // The walk stops at the engine base classes, so their internal fields are never
            // touched.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    // Unity's rule: a public field is serialized unless it is [NonSerialized], and
                    // a private one only with [SerializeField].
                    bool serialized = field.IsPublic ? !field.IsNotSerialized : field.IsDefined(typeof(SerializeField), true);
                    if (serialized && !field.IsInitOnly && !field.IsLiteral && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool IsSerializableClass(Type type)
        {
            // Only concrete, [Serializable], non-engine-object classes from the app or the engine
            // assembly qualify, and they need a parameterless constructor for Activator to build
            // them.
            return type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false) &&
                   (type.Assembly == AppAssembly || type.Assembly == typeof(Object).Assembly) && type.GetConstructor(Type.EmptyTypes) != null;
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            // Only arrays and List<T> count as collections; any other type returns null, so Fill
            // does not treat it as a list.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        /// <summary>Unity's rules for unset serialized data: "" for strings, empty arrays and lists, a new instance of a
        /// serializable class; a reference to an engine object gets the object the scene would hold.</summary>
        public void Fill(object target, Component owner, int depth)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                // The key uses the declaring type, so an inherited field matches under its base
                // class name.
                if (RuntimeFields.Contains(field.DeclaringType.Name + "." + field.Name))
                {
                    continue;
                }
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (type == typeof(string))
                {
                    // Only null strings change; a string that is already set is kept.
                    if (value == null)
                    {
                        field.SetValue(target, string.Empty);
                    }
                }
                else if (type == typeof(LayerMask))
                {
                    // An unset mask (value 0) becomes the "Mind Map Element" layer mask.
                    if (((LayerMask)value).value == 0)
                    {
                        field.SetValue(target, (LayerMask)LayerMask.GetMask("Mind Map Element"));
                    }
                }
                else if (typeof(Object).IsAssignableFrom(type))
                {
                    // This uses Unity's Object equality, so a destroyed object also counts as
                    // missing and is replaced.
                    if ((value as Object) == null)
                    {
                        Object resolved = Resolve(type, field, owner, depth);
                        // A reference that cannot be resolved leaves the field as it was.
                        if (resolved != null)
                        {
                            field.SetValue(target, resolved);
                        }
                    }
                }
                else if (ElementType(type) != null)
                {
                    Type elementType = ElementType(type);
                    if (value == null)
                    {
                        // Arrays get length 0; lists get their default constructor.
                        value = type.IsArray ? (object)Array.CreateInstance(elementType, 0) : Activator.CreateInstance(type);
                        field.SetValue(target, value);
                    }
                    // Only elements that already exist are filled, and null entries are skipped; a
                    // collection created just above has no elements.
                    if (IsSerializableClass(elementType) && depth < MaxDepth)
                    {
                        foreach (object element in (IList)value)
                        {
                            if (element != null)
                            {
                                Fill(element, owner, depth + 1);
                            }
                        }
                    }
                }
                else if (IsSerializableClass(type) && depth < MaxDepth)
                {
                    if (value == null)
                    {
                        value = Activator.CreateInstance(type);
                        field.SetValue(target, value);
                    }
                    // Existing instances are filled too, one level deeper.
                    Fill(value, owner, depth + 1);
                }
            }
        }

        private Object Resolve(Type type, FieldInfo field, Component owner, int depth)
        {
            // Generated children follow the owner: under a UI owner they get a RectTransform.
            bool ui = owner.transform is RectTransform;
            if (type == typeof(GameObject))
            {
                // Each GameObject reference gets its own new child, named after the field.
                return NewObject(field.Name, owner.transform, ui);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // A RectTransform reference forces a rect child even under a non-UI owner.
                return NewObject(field.Name, owner.transform, ui || type == typeof(RectTransform)).transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return ResolveComponent(type, field, owner, depth, ui);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    // An abstract asset type cannot be instantiated, so the field stays empty.
                    return null;
                }
                // Assets are not cached: each field gets its own filled instance.
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                Fill(asset, owner, depth + 1);
                return asset;
            }
            return BlankAsset(type);
        }

        private Component ResolveComponent(Type type, FieldInfo field, Component owner, int depth, bool ui)
        {
            Component found;
            // A component never gets itself from the registry; a self-typed reference falls
            // through to the lookups below.
            if (_sceneObjects.TryGetValue(type, out found) && found != owner)
            {
                return found;
            }
            // App types and these three engine types are looked for on the owner and then on its
            // ancestors before a new child is made, so references share the nearest existing
            // instance.
            bool shared = type.Assembly == AppAssembly || type == typeof(Animator) || type == typeof(CanvasGroup) ||
                          type == typeof(UnityEngine.UI.LayoutElement);
            if (shared)
            {
                found = owner.GetComponent(type);
                if (found != null && found != owner)
                {
                    return found;
                }
                // The nearest ancestor wins; the owner's own component is excluded only on the
                // owner, not on its ancestors.
                for (Transform parent = owner.transform.parent; parent != null; parent = parent.parent)
                {
                    found = parent.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            type = Concrete(type, ui);
            if (type == null || depth >= MaxDepth)
            {
                return null;
            }
            GameObject child = NewObject(field.Name, owner.transform, ui || IsUiType(type));
            Component component = child.AddComponent(type);
            var pool = component as GameObjectPool;
            if (pool != null)
            {
                Type itemType = _poolItemType(owner, field);
                // A pool with an unknown item type gets an empty object named after the field as
                // its prefab.
                pool.prefab = itemType != null ? Prefab(itemType) : NewObject(field.Name + " Item", _prefabsRoot, ui);
            }
            // The child's own references are filled one level deeper.
            FillObject(child, depth + 1);
            return component;
        }

        /// <summary>The class the scene would carry for a reference typed by an abstract engine class.</summary>
        private static Type Concrete(Type type, bool ui)
        {
            if (!type.IsAbstract && !type.IsInterface)
            {
                return type;
            }
            if (type == typeof(TMPro.TMP_Text))
            {
                // TMP_Text becomes the UGUI variant under UI owners and the mesh variant
                // elsewhere.
                return ui ? typeof(TMPro.TextMeshProUGUI) : typeof(TMPro.TextMeshPro);
            }
            if (type == typeof(Renderer))
            {
                return typeof(MeshRenderer);
            }
            if (type == typeof(Collider))
            {
                return typeof(BoxCollider);
            }
            if (type == typeof(UnityEngine.UI.Graphic) || type == typeof(UnityEngine.UI.MaskableGraphic))
            {
                return typeof(UnityEngine.UI.Image);
            }
            return null;
        }

        /// <summary>Missing art is a blank placeholder: one shared blank asset per type.</summary>
        public Object BlankAsset(Type type)
        {
            Object asset;
            if (_blankAssets.TryGetValue(type, out asset))
            {
                return asset;
            }
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                asset = new Texture2D(4, 4);
            }
            else if (type == typeof(Sprite))
            {
                // The sprite covers the whole shared 4×4 blank texture, with a centred pivot.
                asset = Sprite.Create((Texture2D)BlankAsset(typeof(Texture2D)), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Material))
            {
                asset = new Material(Shader.Find("Standard"));
            }
            else if (type == typeof(Shader))
            {
                asset = Shader.Find("Standard");
            }
            else if (type == typeof(RenderTexture))
            {
                // The size is the screen's at the first request; the cached texture does not
                // follow later changes.
                asset = new RenderTexture(Screen.width, Screen.height, 24);
            }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                // This is the fallback for any other concrete asset type with a parameterless
                // constructor.
                asset = (Object)Activator.CreateInstance(type);
            }
            // Nothing is cached when no asset could be made, so each later request for that type
            // tries again and returns null.
            if (asset != null)
            {
                asset.name = "Blank " + type.Name;
                _blankAssets[type] = asset;
            }
            return asset;
        }
    }
}
