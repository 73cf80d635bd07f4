// Stand-in for the Unity engine's Object base class (stubs/UnityEngine, engine core).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Destruction in this stub is a flag. DestroyImmediate calls DestroyNow at once, whose base
    /// body sets the flag, while Destroy passes the object to EngineLoop.ScheduleDestroy. Once the
    /// flag is set, the == operator, the bool conversion and ToString treat the object as null.
    /// Every Instantiate overload ends in ObjectCloner.Clone, and the Find methods walk
    /// GameObject.AllSnapshot and each object's components.
    /// </summary>
    public class Object
    {
        private static int s_nextInstanceId;

        private string _name = string.Empty;
        private int _instanceId;
        internal bool _destroyed;

        public Object()
        {
            _instanceId = System.Threading.Interlocked.Increment(ref s_nextInstanceId);
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        internal void AssignNewInstanceId()
        {
            _instanceId = System.Threading.Interlocked.Increment(ref s_nextInstanceId);
        }

        internal static bool IsNullOrDestroyed(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNullOrDestroyed(o);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return IsNullOrDestroyed(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroys the object now; engine types release their state and send their messages here.</summary>
        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any other
        /// object; Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            obj.DestroyNow();
        }

        /// <summary>
        /// An empty body in this stub, unlike Unity, which keeps the target alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static Object Instantiate(Object original)
        {
            return ObjectCloner.Clone(original, null, false, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCloner.Clone(original, null, true, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return ObjectCloner.Clone(original, parent, true, true, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindObjectsOfTypeCore(type, false))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in FindObjectsOfTypeCore(typeof(T), includeInactive))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(FindObjectsOfTypeCore(type, false)).ToArray();
        }

        private static IEnumerable<Object> FindObjectsOfTypeCore(Type type, bool includeInactive)
        {
            foreach (GameObject go in GameObject.AllSnapshot())
            {
                if (IsNullOrDestroyed(go) || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.ComponentsSnapshot())
                {
                    if (!IsNullOrDestroyed(c) && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}
