// Stands in for Unity's JNI bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaException).
// A Java class name picks the C# class in stubs/Android marked [JavaClass(name)]; members are found by name and argument count.
using System;
using System.Collections.Generic;
using System.Reflection;
using StubsAndroid;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// This class lacks Dispose, which Unity's AndroidJavaObject has through IDisposable to free
    /// its JNI reference, so code built against this stub cannot call it or wrap the object in a
    /// using block.
    /// </summary>
    public class AndroidJavaObject
    {
        static readonly Dictionary<string, Type> s_Classes = new Dictionary<string, Type>();
        readonly Type m_Type;
        readonly object m_Instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Type = FindClass(className);
            object[] a = Unwrap(args);
            foreach (bool usesParams in new[] { false, true })
            {
                foreach (ConstructorInfo c in m_Type.GetConstructors())
                {
                    object[] fit = Fit(c.GetParameters(), a, usesParams);
                    if (fit != null)
                    {
                        m_Instance = c.Invoke(BindingFlags.DoNotWrapExceptions, null, fit, null);
                        return;
                    }
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " taking " + a.Length + " arguments");
        }

        internal AndroidJavaObject(Type type, object instance)
        {
            m_Type = type;
            m_Instance = instance;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args, m_Instance == null);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return As<T>(Invoke(methodName, args, m_Instance == null));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args, true);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return As<T>(Invoke(methodName, args, true));
        }

        public T GetStatic<T>(string fieldName)
        {
            FieldInfo f = m_Type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (f == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchFieldError: " + m_Type.Name + "." + fieldName);
            }
            return As<T>(Wrap(f.GetValue(null)));
        }

        object Invoke(string name, object[] args, bool isStatic)
        {
            object[] a = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            foreach (bool usesParams in new[] { false, true })
            {
                foreach (MethodInfo m in m_Type.GetMethods(flags))
                {
                    object[] fit = m.Name == name ? Fit(m.GetParameters(), a, usesParams) : null;
                    if (fit != null)
                    {
                        // Exceptions thrown by the stub method pass through unchanged, while Unity
                        // rethrows a Java exception as AndroidJavaException.
                        return Wrap(m.Invoke(isStatic ? null : m_Instance, BindingFlags.DoNotWrapExceptions, null, fit, null));
                    }
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + m_Type.Name + "." + name + " taking " + a.Length + " arguments");
        }

        internal static Type FindClass(string className)
        {
            lock (s_Classes)
            {
                if (!s_Classes.ContainsKey(className ?? ""))
                {
                    foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] types;
                        try { types = asm.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types; }
                        foreach (Type t in types)
                        {
                            JavaClassAttribute attr = t == null ? null : t.GetCustomAttribute<JavaClassAttribute>(false);
                            if (attr != null)
                            {
                                s_Classes[attr.Name] = t;
                            }
                        }
                    }
                }
                Type found;
                if (!s_Classes.TryGetValue(className ?? "", out found))
                {
                    throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
                }
                return found;
            }
        }

        static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t == typeof(string) || t.IsEnum;
        }

        static object[] Unwrap(object[] args)
        {
            if (args == null)
            {
                return new object[] { null };
            }
            object[] res = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object v = args[i];
                if (v is AndroidJavaObject j)
                {
                    v = j.m_Instance;
                }
                else if (v is Array arr && !IsPlain(arr.GetType().GetElementType()))
                {
                    object[] items = new object[arr.Length];
                    for (int k = 0; k < arr.Length; k++)
                    {
                        object e = arr.GetValue(k);
                        items[k] = e is AndroidJavaObject ej ? ej.m_Instance : e;
                    }
                    v = items;
                }
                res[i] = v;
            }
            return res;
        }

        static object[] Fit(ParameterInfo[] ps, object[] args, bool usesParams)
        {
            bool isParams = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute));
            if (isParams != usesParams)
            {
                return null;
            }
            int fixedCount = isParams ? ps.Length - 1 : ps.Length;
            if (isParams ? args.Length < fixedCount : args.Length != fixedCount)
            {
                return null;
            }
            object[] res = new object[ps.Length];
            for (int i = 0; i < fixedCount; i++)
            {
                if (!Convert(args[i], ps[i].ParameterType, out res[i]))
                {
                    return null;
                }
            }
            if (isParams)
            {
                Type et = ps[fixedCount].ParameterType.GetElementType();
                Array rest = Array.CreateInstance(et, args.Length - fixedCount);
                for (int i = 0; i < rest.Length; i++)
                {
                    object v;
                    if (!Convert(args[fixedCount + i], et, out v))
                    {
                        return null;
                    }
                    rest.SetValue(v, i);
                }
                res[fixedCount] = rest;
            }
            return res;
        }

        static bool Convert(object v, Type t, out object res)
        {
            res = v;
            if (v == null)
            {
                return !t.IsValueType;
            }
            if (t.IsInstanceOfType(v))
            {
                return true;
            }
            // Any primitive other than bool converts to any other here, so an int argument fits a
            // long parameter, whereas Unity builds the JNI signature from the C# argument types,
            // and such a mismatch finds no method there. A narrowing conversion goes through
            // Convert.ChangeType, which throws OverflowException when the value does not fit.
            if (t.IsPrimitive && v.GetType().IsPrimitive && (t == typeof(bool)) == (v is bool))
            {
                res = System.Convert.ChangeType(v, t);
                return true;
            }
            return false;
        }

        static object Wrap(object r)
        {
            if (r == null || IsPlain(r.GetType()))
            {
                return r;
            }
            if (r is Array arr)
            {
                if (IsPlain(arr.GetType().GetElementType()))
                {
                    return r;
                }
                AndroidJavaObject[] res = new AndroidJavaObject[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = arr.GetValue(i);
                    res[i] = e == null ? null : new AndroidJavaObject(e.GetType(), e);
                }
                return res;
            }
            return new AndroidJavaObject(r.GetType(), r);
        }

        static T As<T>(object r)
        {
            if (r == null)
            {
                return default(T);
            }
            if (r is T t)
            {
                return t;
            }
            return (T)System.Convert.ChangeType(r, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null)
        {
        }
    }

    public class AndroidJavaProxy
    {
        public string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        public virtual object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == methodName && !m.IsGenericMethodDefinition && m.GetParameters().Length == args.Length)
                    {
                        return m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
                    }
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: proxy " + javaInterface + "." + methodName + " taking " + args.Length + " arguments");
        }
    }
}
