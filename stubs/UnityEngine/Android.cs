// Stand-in for the Unity engine's Android bridge. A Java class name ('/' or '.', '$' for a nested
// class) maps to the C# stand-in class of the same full name in this assembly; members are called by
// name and argument count through reflection, and a missing class or member throws as Java would.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly Type type;
        private readonly object target;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = FindClass(className);
            target = Activator.CreateInstance(type, Unwrap(args));
        }

        internal AndroidJavaObject(Type type, object target)
        {
            this.type = type;
            this.target = target;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(target, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Wrap<T>(Invoke(target, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(null, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Wrap<T>(Invoke(null, methodName, args));
        }

        public T Get<T>(string fieldName)
        {
            return Wrap<T>(Field(fieldName, BindingFlags.Instance).GetValue(target));
        }

        public T GetStatic<T>(string fieldName)
        {
            return Wrap<T>(Field(fieldName, BindingFlags.Static).GetValue(null));
        }

        /// <summary>
        /// There is no Java reference behind the object to free.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns a GC handle to the C# object, which only AndroidJNI below resolves; Unity
        /// returns a JNI object reference.
        /// </summary>
        public IntPtr GetRawObject()
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(target, GCHandleType.Weak));
        }

        public IntPtr GetRawClass()
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(type));
        }

        internal static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)(value == null ? null : new AndroidJavaObject(value.GetType(), value));
            }
            return (T)value;
        }

        internal static object Call(MethodInfo method, object target, object[] args)
        {
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static MethodInfo FindMethod(Type type, string methodName, int argumentCount, BindingFlags flags)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | flags))
            {
                if (method.Name == methodName && method.GetParameters().Length == argumentCount)
                {
                    return method;
                }
            }
            throw new Exception("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
        }

        internal static Type FindClass(string className)
        {
            string fullName = className.Replace('/', '.').Replace('$', '+');
            return typeof(AndroidJavaObject).Assembly.GetType(fullName)
                ?? throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        private static object[] Unwrap(object[] args)
        {
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = args[i] is AndroidJavaObject wrapped ? wrapped.target : args[i];
            }
            return values;
        }

        private object Invoke(object instance, string methodName, object[] args)
        {
            BindingFlags flags = instance == null ? BindingFlags.Static : BindingFlags.Instance;
            return Call(FindMethod(type, methodName, args.Length, flags), instance, Unwrap(args));
        }

        private FieldInfo Field(string fieldName, BindingFlags flags)
        {
            return type.GetField(fieldName, BindingFlags.Public | flags)
                ?? throw new Exception("java.lang.NoSuchFieldError: " + type.FullName + "." + fieldName);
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
        /// <summary>
        /// The interface name is ignored here; Unity uses it to create the Java proxy object.
        /// </summary>
        public AndroidJavaProxy(string javaInterface)
        {
        }

        /// <summary>
        /// Calls this proxy's own method of that name; an argument that the method takes as an
        /// AndroidJavaObject comes wrapped.
        /// </summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo method = AndroidJavaObject.FindMethod(GetType(), methodName, args.Length, BindingFlags.Instance);
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = parameters[i].ParameterType == typeof(AndroidJavaObject) ? AndroidJavaObject.Wrap<AndroidJavaObject>(args[i]) : args[i];
            }
            return AndroidJavaObject.Wrap<AndroidJavaObject>(AndroidJavaObject.Call(method, this, values));
        }
    }

    public struct jvalue
    {
        public IntPtr l;
    }

    /// <summary>
    /// Raw handles: an object or class handle resolves back to the object or class, and a method ID
    /// to the method, which CallVoidMethod invokes with each argument's l.
    /// </summary>
    public static class AndroidJNI
    {
        /// <summary>
        /// Does nothing and returns 0, whereas Unity attaches the calling thread to the Java VM;
        /// DetachCurrentThread likewise does nothing here.
        /// </summary>
        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static int DetachCurrentThread()
        {
            return 0;
        }

        /// <summary>
        /// Unlike JNI, the signature yields only an argument count, and the first public instance
        /// method with that name and count is returned, so overloads with equal counts are not told
        /// apart. For example, "(Ljava/lang/String;[I)V" counts 2.
        /// </summary>
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
        {
            int argumentCount = 0;
            for (int i = 1; sig[i] != ')'; i++)
            {
                if (sig[i] == 'L')
                {
                    i = sig.IndexOf(';', i);
                }
                if (sig[i] != '[')
                {
                    argumentCount++;
                }
            }
            Type type = (Type)GCHandle.FromIntPtr(clazz).Target;
            return GCHandle.ToIntPtr(GCHandle.Alloc(AndroidJavaObject.FindMethod(type, name, argumentCount, BindingFlags.Instance)));
        }

        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = args[i].l;
            }
            AndroidJavaObject.Call((MethodInfo)GCHandle.FromIntPtr(methodID).Target, GCHandle.FromIntPtr(obj).Target, values);
        }
    }
}
