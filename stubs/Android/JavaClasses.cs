// Stand-in for the Java class loader of the Android device (stubs/Android): a Java class is played by the class of the same simple name in namespace Android.
using System;

namespace Android
{
    internal static class JavaClasses
    {
        public static Type Find(string javaClassName)
        {
            string simpleName = javaClassName.Substring(javaClassName.LastIndexOf('.') + 1);
            Type type = typeof(JavaClasses).Assembly.GetType("Android." + simpleName);
            if (type == null)
            {
                throw new InvalidOperationException("java.lang.ClassNotFoundException: " + javaClassName);
            }
            return type;
        }
    }

    /// <summary>Stand-in-only: one call the app made to the Java side, with its arguments.</summary>
    public sealed class JavaCall
    {
        public JavaCall(string method, object[] args)
        {
            Method = method;
            Args = args;
        }

        public string Method { get; private set; }
        public object[] Args { get; private set; }

        public override string ToString()
        {
            return Method + "(" + string.Join(", ", Args) + ")";
        }
    }
}
