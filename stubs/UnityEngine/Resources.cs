// Stand-in for the engine's Resources and ScriptableObject (UnityEngine): Load reads the registry the host fills.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            Object o;
            return path != null && Engine.resources.TryGetValue(path, out o) && o ? o : null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        // Every object of that type, assets and inactive objects included; the array has that element type.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = Engine.FindAll(type);
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.objName = type.Name;
            return so;
        }
    }
}
