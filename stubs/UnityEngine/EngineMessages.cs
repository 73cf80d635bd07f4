// Stand-in for the Unity engine's script message dispatch: finds message methods by reflection (stubs/UnityEngine, engine core).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineMessages
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        /// <summary>All methods of that name on the type or its base classes, most derived first, any visibility.</summary>
        private static MethodInfo[] Find(Type type, string name)
        {
            lock (s_cache)
            {
                Dictionary<string, MethodInfo[]> byName;
                if (!s_cache.TryGetValue(type, out byName))
                {
                    byName = new Dictionary<string, MethodInfo[]>();
                    s_cache[type] = byName;
                }
                MethodInfo[] methods;
                if (!byName.TryGetValue(name, out methods))
                {
                    List<MethodInfo> found = new List<MethodInfo>();
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    {
                        foreach (MethodInfo m in t.GetMethods(AnyInstance))
                        {
                            if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                            {
                                found.Add(m);
                            }
                        }
                    }
                    methods = found.ToArray();
                    byName[name] = methods;
                }
                return methods;
            }
        }

        public static bool Has(MonoBehaviour target, string name)
        {
            return Find(target.GetType(), name).Length > 0;
        }

        /// <summary>Sends a message without argument; a method with one bool parameter gets the given flag. Returns whether a receiver was found.</summary>
        public static bool Send(MonoBehaviour target, string name)
        {
            foreach (MethodInfo m in Find(target.GetType(), name))
            {
                if (m.GetParameters().Length == 0)
                {
                    Invoke(target, m, null);
                    return true;
                }
            }
            return false;
        }

        public static bool SendWithArgument(MonoBehaviour target, string name, object value)
        {
            MethodInfo[] methods = Find(target.GetType(), name);
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] parameters = m.GetParameters();
                if (parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
                {
                    Invoke(target, m, new[] { value });
                    return true;
                }
            }
            foreach (MethodInfo m in methods)
            {
                if (m.GetParameters().Length == 0)
                {
                    Invoke(target, m, null);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Calls the method; a thrown exception is logged as Unity does, so the caller's loop goes on.</summary>
        private static void Invoke(MonoBehaviour target, MethodInfo method, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !target._destroyed)
            {
                target.StartCoroutine(routine);
            }
        }
    }
}
