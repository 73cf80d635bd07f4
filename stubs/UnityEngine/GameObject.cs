// Stand-in for the Unity engine's GameObject and the scene-wide object registry (stubs/UnityEngine, engine core).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> s_all = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        private bool _activeSelf = true;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            _transform = rectTransform ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Transform.AddRoot(_transform);
            s_all.Add(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return _tag; }
            // Any string is stored here, while Unity refuses a tag that is not defined in the
            // project's tag list.
            set { _tag = value; }
        }

        public bool CompareTag(string tag)
        {
            // A plain string comparison, so an undefined tag just gives false here, while Unity
            // reports the undefined tag as an error.
            return _tag == tag;
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf)
                {
                    return false;
                }
                Transform parent = _transform._parent;
                return parent == null || parent._gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object returns silently here, while in Unity a call on a destroyed
            // GameObject throws MissingReferenceException. Setting the value it already has is a
            // no-op in both.
            if (_destroyed || _activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            LifecycleAfterActiveChange(wasActive);
        }

        internal void SetActiveWithoutLifecycle(bool value)
        {
            _activeSelf = value;
        }

        internal void LifecycleAfterActiveChange(bool wasActive)
        {
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive)
            {
                ActivateHierarchy();
            }
            else if (wasActive && !isActive)
            {
                DeactivateHierarchy();
            }
        }

        internal void ActivateHierarchy()
        {
            foreach (Component component in ComponentsSnapshot())
            {
                if (!activeInHierarchy)
                {
                    return;
                }
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.OnBecameActive();
                }
            }
            foreach (Transform child in _transform.ChildrenSnapshot())
            {
                if (!activeInHierarchy)
                {
                    return;
                }
                if (child != null && child._gameObject._activeSelf)
                {
                    child._gameObject.ActivateHierarchy();
                }
            }
        }

        internal void DeactivateHierarchy()
        {
            foreach (Component component in ComponentsSnapshot())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.OnBecameInactive();
                }
                else if (component is Collider)
                {
                    PhysicsTriggers.Drop((Collider)component);
                }
            }
            foreach (Transform child in _transform.ChildrenSnapshot())
            {
                if (child != null && child._gameObject._activeSelf)
                {
                    child._gameObject.DeactivateHierarchy();
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (_destroyed)
            {
                // Unity throws MissingReferenceException for this call, not
                // InvalidOperationException.
                throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    _transform = Transform.ReplaceWithRectTransform(_transform);
                    _components[0] = _transform;
                }
                return _transform;
            }
            if (componentType.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + componentType.Name);
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            // Types marked DisallowMultipleComponent are not checked here, so a second instance is
            // added, while Unity refuses it with an error and returns null.
            Component component = Component.Create(componentType);
            component._gameObject = this;
            _components.Add(component);
            component.OnAttached();
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                EngineLoop.RegisterBehaviour(behaviour);
                if (activeInHierarchy)
                {
                    behaviour.OnBecameActive();
                }
            }
            return component;
        }

        internal void AttachClonedComponent(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour)
            {
                EngineLoop.RegisterBehaviour((MonoBehaviour)component);
            }
        }

        internal void RemoveComponent(Component component)
        {
            _components.Remove(component);
        }

        internal List<Component> ComponentsSnapshot()
        {
            return new List<Component>(_components);
        }

        internal static List<GameObject> AllSnapshot()
        {
            return new List<GameObject>(s_all);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            // Any type is searched for here, and one that is neither a Component nor an interface
            // simply finds nothing, while Unity throws ArgumentException for such a type.
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(typeof(T), result);
            return result.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            CollectComponents(typeof(T), results);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            CollectComponents(type, result);
            return result.ToArray();
        }

        private void CollectComponents<T>(Type type, List<T> result)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    result.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in _transform._children)
            {
                Component found = child._gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(typeof(T), includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(typeof(T), includeInactive, results);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, includeInactive, result);
            return result.ToArray();
        }

        private void CollectInChildren<T>(Type type, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(type, result);
            foreach (Transform child in _transform._children)
            {
                child._gameObject.CollectInChildren(type, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy)
                {
                    continue;
                }
                Component found = t._gameObject.GetComponent(type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (_destroyed || !activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component component in ComponentsSnapshot())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && !behaviour._destroyed)
                {
                    received |= EngineMessages.SendWithArgument(behaviour, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in s_all)
                {
                    if (go._destroyed || go._transform._parent != null || go.name != rootName || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    Transform found = slash < 0 ? go._transform : go._transform.Find(path.Substring(slash + 1));
                    if (found != null && found._gameObject.activeInHierarchy)
                    {
                        return found._gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in s_all)
            {
                if (!go._destroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (_destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                DeactivateHierarchy();
            }
            SendDestroyMessages();
            _transform.DetachFromParentForDestroy();
            MarkDestroyed();
        }

        private void SendDestroyMessages()
        {
            foreach (Component component in ComponentsSnapshot())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && !behaviour._destroyed)
                {
                    behaviour.OnBeingDestroyed();
                }
            }
            foreach (Transform child in _transform.ChildrenSnapshot())
            {
                if (!child._gameObject._destroyed)
                {
                    child._gameObject.SendDestroyMessages();
                }
            }
        }

        private void MarkDestroyed()
        {
            foreach (Transform child in _transform.ChildrenSnapshot())
            {
                child._gameObject.MarkDestroyed();
            }
            foreach (Component component in _components)
            {
                component.MarkDestroyedByOwner();
            }
            _destroyed = true;
            s_all.Remove(this);
        }

        internal static void DestroyAll()
        {
            foreach (GameObject go in AllSnapshot())
            {
                if (!go._destroyed && go._transform._parent == null)
                {
                    go.DestroyNow();
                }
            }
            foreach (GameObject go in AllSnapshot())
            {
                if (!go._destroyed)
                {
                    go.DestroyNow();
                }
            }
            s_all.Clear();
        }
    }
}
