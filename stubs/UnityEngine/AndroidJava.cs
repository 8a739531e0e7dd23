// Stand-in for Unity's UnityEngine.AndroidJavaClass/AndroidJavaObject: a Java class name resolves to the
// loaded .NET class of the same simple name, and CallStatic calls its public static method of that name
// (plain replacement for the engine, not Unity's code).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
        private readonly Type type;

        protected AndroidJavaObject(string className)
        {
            string simple = className.Substring(className.LastIndexOf('.') + 1);
            lock (classes)
            {
                if (!classes.TryGetValue(simple, out type))
                {
                    type = FindType(simple);
                    if (type != null)
                    {
                        classes[simple] = type;
                    }
                }
            }
            if (type == null)
            {
                // An unknown class throws TypeLoadException here. On Android, Unity raises
                // AndroidJavaException for a ClassNotFoundException, so code that catches that
                // type will not catch this.
                throw new TypeLoadException($"java.lang.ClassNotFoundException: {className} (no loaded class named {simple})");
            }
        }

        private static Type FindType(string simple)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.IsClass && !t.IsNested && t.Name == simple)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result = Invoke(methodName, args);
            if (result == null)
            {
                return default(T);
            }
            return result is T t ? t : (T)Convert.ChangeType(result, typeof(T));
        }

        private object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name == methodName && Fits(m.GetParameters(), args))
                {
                    try
                    {
                        return m.Invoke(null, args);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        // The called method's own exception is rethrown unchanged, not wrapped in
                        // the AndroidJavaException that Unity uses for Java exceptions.
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            // A missing static method, or one whose arguments do not fit, throws
            // MissingMethodException, where Unity raises AndroidJavaException for Java's
            // NoSuchMethodError.
            throw new MissingMethodException($"java.lang.NoSuchMethodError: no static method {methodName} with {args.Length} argument(s) on {type.Name}");
        }

        private static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                Type p = ps[i].ParameterType;
                bool ok = args[i] == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null : p.IsInstanceOfType(args[i]);
                if (!ok)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
