// Stand-in for the engine's AndroidJavaClass/AndroidJavaObject (UnityEngine): no Java here; calls do nothing and hand back placeholders.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Placeholder<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Placeholder<T>(methodName); }
        public T Get<T>(string fieldName) { return Placeholder<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Placeholder<T>(fieldName); }
        public void Dispose() { }

        // Java objects come back as empty stand-ins, strings as the member's name, values as default.
        T Placeholder<T>(string member)
        {
            if (typeof(T) == typeof(string)) return (T)(object)(className + "." + member);
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(className + "." + member);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
