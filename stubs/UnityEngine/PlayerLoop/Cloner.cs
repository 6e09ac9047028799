// Stand-in for the engine's Instantiate (UnityEngine): clones a hierarchy, copies serialized fields, remaps references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            if (srcRoot == null) return CloneLoose(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CreateTree(srcRoot, map);
            root.objName = srcRoot.objName + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);

            // place it, then bring it to life (Awake/OnEnable) if it ends up active
            if (parent != null) root.tf.SetParentRaw(parent, false);
            if (placed) { root.tf.position = position; root.tf.rotation = rotation; }
            foreach (Object o in map.Values)
            {
                GameObject g = o as GameObject;
                if (g != null) Engine.Register(g);
            }
            if (!root.destroyed && !Engine.IsAsset(root) && root.activeInHierarchy) Engine.Activate(root);
            return map[original];
        }

        // Objects and components without callbacks; nothing is registered yet.
        static GameObject CreateTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = NewDetached(src.objName);
            g.tag = src.tag;
            g.activeSelfFlag = src.activeSelfFlag;
            Transform st = src.tf, t = g.tf;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[src] = g;
            map[st] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                GameObject prev = Engine.constructing;
                Engine.constructing = g;
                Component copy;
                try { copy = (Component)Activator.CreateInstance(c.GetType(), true); }
                finally { Engine.constructing = prev; }
                copy.go = g;
                g.components.Add(copy);
                if (copy is MonoBehaviour) Engine.behaviours.Add((MonoBehaviour)copy);
                map[c] = copy;
            }
            foreach (Transform child in src.tf.children)
            {
                if (child.go.destroyed) continue;
                GameObject cg = CreateTree(child.go, map);
                cg.tf.parentTf = t;
                t.children.Add(cg.tf);
            }
            return g;
        }

        static GameObject NewDetached(string name)
        {
            int before = Engine.objects.Count;
            GameObject g = new GameObject(name);
            Engine.objects.RemoveAt(before);   // registered once the whole tree is ready
            return g;
        }

        static Object CloneLoose(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.objName = original.objName + "(Clone)";
            return copy;
        }

        // Serialized fields: public or [SerializeField], not static, not [NonSerialized], of a type the engine keeps.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Component) || t == typeof(Object)) break;
                if (t == typeof(Behaviour)) { ((Behaviour)dst).enabledFlag = ((Behaviour)src).enabledFlag; break; }
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
#pragma warning disable SYSLIB0050 // [NonSerialized] is what the engine honours too
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
#pragma warning restore SYSLIB0050
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return Keepable(f.FieldType);
        }

        static bool Keepable(Type t)
        {
            // Any struct counts here, while Unity keeps only built-in structs and structs marked
            // [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Keepable(t.GetElementType());
            // Nested lists and jagged arrays are accepted here, though Unity does not serialize
            // them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Keepable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null plain-class field stays null in the clone here, whereas Unity would give the
            // clone a fresh instance.
            if (v == null) return null;
            Object o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object e in (IList)v) list.Add(CopyValue(e, et, map, depth + 1));
                return list;
            }
            if (t.IsValueType) return v;
            // Values nested past depth 7 become null here, with arrays and lists counting as
            // levels, whereas Unity stops at ten levels.
            if (depth > 7 || !Keepable(t)) return null;
            object obj = Activator.CreateInstance(t, true);
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(Fields))
                    if (IsSerialized(f)) f.SetValue(obj, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return obj;
        }
    }
}
