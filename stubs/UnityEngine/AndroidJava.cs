// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass/AndroidJavaProxy (stubs/UnityEngine): each call goes, by member name through reflection, to the Java-side stand-in of that class in stubs/Android.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly Type _javaClass;
        private readonly object _instance;

        internal AndroidJavaObject(Type javaClass, object instance)
        {
            _javaClass = javaClass;
            _instance = instance;
        }

        internal object Instance
        {
            get { return _instance; }
        }

        public void Call(string methodName, params object[] args)
        {
            InvokeMethod(_javaClass, _instance, BindingFlags.Instance, methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return FromJava<ReturnType>(InvokeMethod(_javaClass, _instance, BindingFlags.Instance, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            InvokeMethod(_javaClass, null, BindingFlags.Static, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return FromJava<ReturnType>(InvokeMethod(_javaClass, null, BindingFlags.Static, methodName, args));
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return FromJava<FieldType>(GetField(_instance, BindingFlags.Instance, fieldName));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return FromJava<FieldType>(GetField(null, BindingFlags.Static, fieldName));
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose releases the Java reference that the object holds.
        /// </summary>
        public void Dispose()
        {
        }

        private object GetField(object target, BindingFlags kind, string fieldName)
        {
            FieldInfo field = _javaClass.GetField(fieldName, BindingFlags.Public | kind);
            if (field != null)
            {
                return field.GetValue(target);
            }
            PropertyInfo property = _javaClass.GetProperty(fieldName, BindingFlags.Public | kind);
            if (property == null)
            {
                throw new MissingFieldException(_javaClass.Name, fieldName);
            }
            return property.GetValue(target);
        }

        internal static object InvokeMethod(Type type, object target, BindingFlags kind, string methodName, object[] args)
        {
            object[] javaArgs = Array.ConvertAll(args ?? new object[0], arg => arg is AndroidJavaObject javaObject ? javaObject._instance : arg);
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | kind))
            {
                if (method.Name == methodName && Accepts(method.GetParameters(), javaArgs))
                {
                    try
                    {
                        return method.Invoke(target, javaArgs);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            throw new MissingMethodException(type.Name, methodName);
        }

        internal static ReturnType FromJava<ReturnType>(object value)
        {
            if (typeof(ReturnType) == typeof(AndroidJavaObject) && value != null && !(value is AndroidJavaObject))
            {
                value = new AndroidJavaObject(value.GetType(), value);
            }
            return value == null ? default(ReturnType) : (ReturnType)value;
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < args.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                if (args[i] == null ? parameterType.IsValueType : !parameterType.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>A Java class by name: its static members are those of the stand-in class of the same simple name in stubs/Android.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(global::Android.JavaClasses.Find(className), null)
        {
        }
    }

    /// <summary>A C# object that the Java side calls back through an interface; the Java-side stand-ins call Invoke.</summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
            JavaInterface = javaInterface;
        }

        internal string JavaInterface { get; private set; }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            return AndroidJavaObject.FromJava<AndroidJavaObject>(AndroidJavaObject.InvokeMethod(GetType(), this, BindingFlags.Instance, methodName, args));
        }
    }
}
