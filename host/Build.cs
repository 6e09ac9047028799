// Helpers the scene builders use to make game objects, fill their serialized fields and build prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Build
{
    static readonly HashSet<Type> _filling = new HashSet<Type>();

    /// <summary>A plain object; under a parent it sits at the parent's origin.</summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (!active)
            go.SetActive(false);
        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }
        return go;
    }

    /// <summary>
    /// Adds T with its fields filled before Awake: an active object is deactivated while the
    /// component is added and filled.
    /// </summary>
    public static T Add<T>(GameObject go) where T : Component
    {
        return (T)Add(go, typeof(T));
    }

    public static Component Add(GameObject go, Type type)
    {
        bool wasActive = go.activeSelf;
        if (wasActive)
            go.SetActive(false);
        Component c = AddComponent(go, type);
        Fill(c);
        if (wasActive)
            go.SetActive(true);
        return c;
    }

    /// <summary>A new child named <paramref name="name"/> holding T, filled before its Awake.</summary>
    public static T Child<T>(Transform parent, string name) where T : Component
    {
        return (T)Child(parent, name, typeof(T));
    }

    public static Component Child(Transform parent, string name, Type type)
    {
        GameObject go = Go(name, parent, false);
        Component c = type == typeof(Transform) ? go.transform : AddComponent(go, type);
        Fill(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Every null public or [SerializeField] field whose type is a component gets a child object
    /// named after the field holding that component (itself filled); null component arrays become
    /// empty arrays. Singletons are left alone: they are found, not owned.
    /// </summary>
    public static void Fill(Component c)
    {
        Type type = c.GetType();
        if (!_filling.Add(type))
            return;
        try
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f))
                        continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray && typeof(Component).IsAssignableFrom(ft.GetElementType()))
                    {
                        if (f.GetValue(c) == null)
                            f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        continue;
                    }
                    if (!typeof(Component).IsAssignableFrom(ft) || (f.GetValue(c) as Object) != null)
                        continue;
                    Type concrete = Concrete(ft);
                    if (concrete == null || IsSingleton(concrete) || _filling.Contains(concrete))
                        continue;
                    f.SetValue(c, Child(c.transform, f.Name, concrete));
                }
            }
        }
        finally
        {
            _filling.Remove(type);
        }
    }

    /// <summary>An asset root (a prefab) with those components, each filled.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        var root = new GameObject(name);
        EngineHost.MarkAsset(root);
        foreach (Type t in components)
            Fill(AddComponent(root, t));
        return root;
    }

    public static void Resource(string path, Object asset)
    {
        EngineHost.RegisterResource(path, asset);
    }

    // Not in the contract's list; small conveniences for the builders.

    /// <summary>The scene's main camera: orthographic, tagged MainCamera, 1 unit = 1 pixel, at z -10.</summary>
    public static Camera MainCamera(float x = 0f, float y = 0f)
    {
        GameObject go = Go("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(x, y, -10f);
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 960f;
        return cam;
    }

    /// <summary>A child text mesh at a local position.</summary>
    public static tk2dTextMesh Text(Transform parent, string name, string text, float x = 0f, float y = 0f)
    {
        tk2dTextMesh mesh = Child<tk2dTextMesh>(parent, name);
        mesh.transform.localPosition = new Vector3(x, y, 0f);
        mesh.text = text;
        mesh.Commit();
        return mesh;
    }

    static bool IsSerialized(FieldInfo f)
    {
        if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false))
            return false;
        return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
    }

    static Component AddComponent(GameObject go, Type type)
    {
        MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type);
        return (Component)add.Invoke(go, null);
    }

    /// <summary>The type itself, or for an abstract type its concrete subclass (tk2dBaseSprite gives tk2dSprite).</summary>
    static Type Concrete(Type t)
    {
        if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
            return null;
        if (!t.IsAbstract)
            return t;
        Type found = null;
        foreach (Type s in t.Assembly.GetTypes())
        {
            if (s.IsAbstract || !t.IsAssignableFrom(s))
                continue;
            if (s.Name == t.Name.Replace("Base", ""))
                return s;
            if (found == null)
                found = s;
        }
        return found;
    }

    static bool IsSingleton(Type t)
    {
        for (Type b = t; b != null; b = b.BaseType)
            if (b.IsGenericType && b.GetGenericTypeDefinition().Name.StartsWith("SolvaraMonoSingleton"))
                return true;
        return false;
    }
}
