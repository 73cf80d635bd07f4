// Stand-in for the Unity engine's Instantiate: copies a GameObject hierarchy (or an object) field by field and points references inside the copied hierarchy at the copies (stubs/UnityEngine, engine core).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Makes a copy in two passes. The first pass builds the whole GameObject tree, with a new
    /// component for each live source component, and records every source-to-copy pair in a map.
    /// The second pass copies fields pair by pair, so a reference to anything inside the tree
    /// points at its copy, and a reference to anything outside it stays as it was. Only after that
    /// are the copy's parent, pose and active state set and the hierarchy activated, so lifecycle
    /// messages see the copied fields. Objects that are not GameObjects or components are copied
    /// alone through CloneAsset.
    /// </summary>
    internal static class ObjectCloner
    {
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly object Skip = new object();
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Transform parent, bool worldSpace, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNullOrDestroyed(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceObject = sourceComponent.gameObject;
            }
            if (sourceObject == null)
            {
                return CloneAsset(original);
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Object, Object>> pairs = new List<KeyValuePair<Object, Object>>();
            GameObject root = CloneHierarchy(sourceObject, map, pairs);
            root.name = sourceObject.name + "(Clone)";
            // The visited map is shared by all pairs, so a plain serializable object reached from
            // two fields stays one shared object in the copy. Unity's default serialization
            // instead gives each field its own copy.
            Dictionary<object, object> visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (KeyValuePair<Object, Object> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map, visited);
            }

            Transform rootTransform = root.transform;
            if (parent != null)
            {
                rootTransform.AttachWithoutLifecycle(parent);
            }
            if (hasPose)
            {
                rootTransform.position = position;
                rootTransform.rotation = rotation;
            }
            else if (parent != null && worldSpace)
            {
                Transform sourceTransform = sourceObject.transform;
                rootTransform.rotation = sourceTransform.rotation;
                Vector3 worldScale = sourceTransform.lossyScale;
                Vector3 parentScale = parent.lossyScale;
                rootTransform.localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                rootTransform.position = sourceTransform.position;
            }

            root.SetActiveWithoutLifecycle(sourceObject.activeSelf);
            if (root.activeInHierarchy)
            {
                root.ActivateHierarchy();
            }
            return sourceComponent != null ? map[sourceComponent] : root;
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Object, Object>> pairs)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy.SetActiveWithoutLifecycle(false);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            Transform sourceTransform = source.transform;
            Transform copyTransform = copy.transform;
            map[sourceTransform] = copyTransform;
            copyTransform._localRotation = sourceTransform._localRotation;
            copyTransform._localScale = sourceTransform._localScale;
            copyTransform._localPosition = sourceTransform._localPosition;
            pairs.Add(new KeyValuePair<Object, Object>(sourceTransform, copyTransform));

            foreach (Component component in source._components)
            {
                if (component is Transform || component._destroyed)
                {
                    continue;
                }
                Component componentCopy = Component.Create(component.GetType());
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null)
                {
                    ((Behaviour)componentCopy)._enabled = behaviour._enabled;
                }
                copy.AttachClonedComponent(componentCopy);
                map[component] = componentCopy;
                pairs.Add(new KeyValuePair<Object, Object>(component, componentCopy));
            }

            foreach (Transform child in sourceTransform._children)
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map, pairs);
                childCopy.transform.AttachWithoutLifecycle(copyTransform);
                childCopy.SetActiveWithoutLifecycle(child.gameObject.activeSelf);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            Object copy = (Object)Construct(type);
            copy.AssignNewInstanceId();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            map[original] = copy;
            CopyFields(original, copy, map, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static object Construct(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Instance fields of the type and its base classes, leaving out the engine's own bookkeeping.</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            lock (s_fields)
            {
                FieldInfo[] fields;
                if (!s_fields.TryGetValue(type, out fields))
                {
                    List<FieldInfo> list = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    {
                        if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform))
                        {
                            continue;
                        }
                        // Unlike Unity, which copies only the fields its serializer keeps (public
                        // or marked SerializeField, and not NonSerialized), this takes every
                        // declared instance field, whether private, readonly or NonSerialized.
                        list.AddRange(t.GetFields(DeclaredInstance));
                    }
                    fields = list.ToArray();
                    s_fields[type] = fields;
                }
                return fields;
            }
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, Dictionary<object, object> visited)
        {
            foreach (FieldInfo field in FieldsOf(source.GetType()))
            {
                object value = CopyValue(field.GetValue(source), map, visited);
                if (!ReferenceEquals(value, Skip))
                {
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// The copy of a field's value: engine objects inside the copied hierarchy map to their copies, arrays and lists
        /// and serializable plain objects are copied, delegates bound to copied objects are bound to the copies; other
        /// objects (runtime state Unity would not serialize) keep the value the copy's constructor gave it.
        /// </summary>
        private static object CopyValue(object value, Dictionary<Object, Object> map, Dictionary<object, object> visited)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string || value is Type)
            {
                return value;
            }
            if (value is Object)
            {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            object done;
            if (visited.TryGetValue(value, out done))
            {
                return done;
            }
            // Unity does not serialize plain C# delegates, so its copies keep the constructor's
            // value. This stub copies them instead, binding a method whose target is a copied
            // engine object to that copy and dropping methods bound to any other object.
            Delegate callback = value as Delegate;
            if (callback != null)
            {
                return CopyDelegate(callback, map);
            }
            Array array = value as Array;
            if (array != null)
            {
                Type elementType = type.GetElementType();
                if (elementType.IsValueType || elementType == typeof(string))
                {
                    return array.Clone();
                }
                List<object> items = new List<object>();
                foreach (object item in array)
                {
                    object itemCopy = CopyValue(item, map, visited);
                    if (!ReferenceEquals(itemCopy, Skip) && (itemCopy != null || item == null))
                    {
                        items.Add(itemCopy);
                    }
                }
                Array arrayCopy = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    arrayCopy.SetValue(items[i], i);
                }
                visited[value] = arrayCopy;
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList listCopy = (IList)Activator.CreateInstance(type);
                visited[value] = listCopy;
                foreach (object item in (IList)value)
                {
                    object itemCopy = CopyValue(item, map, visited);
                    if (!ReferenceEquals(itemCopy, Skip) && (itemCopy != null || item == null))
                    {
                        listCopy.Add(itemCopy);
                    }
                }
                return listCopy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal)))
            {
                object copy = Construct(type);
                visited[value] = copy;
                CopyFields(value, copy, map, visited);
                return copy;
            }
            return Skip;
        }

        private static object CopyDelegate(Delegate callback, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate single in callback.GetInvocationList())
            {
                Delegate copy;
                Object target = single.Target as Object;
                if (single.Target == null)
                {
                    copy = single;
                }
                else if (target != null)
                {
                    Object mapped;
                    copy = map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(single.GetType(), mapped, single.Method) : single;
                }
                else
                {
                    continue;
                }
                result = Delegate.Combine(result, copy);
            }
            return result == null ? Skip : (object)result;
        }
    }
}
