// Stand-in for the Unity engine (UnityEngine: AndroidJavaObject, AndroidJavaClass, AndroidJNI): there is no Java VM; calls answer an empty string, an empty object or the default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return Empty<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Empty<T>(); }
        public T GetStatic<T>(string fieldName) { return Empty<T>(); }

        private static T Empty<T>()
        {
            if (typeof(T) == typeof(string))
                return (T)(object)"";
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) { return 0; }
    }
}
