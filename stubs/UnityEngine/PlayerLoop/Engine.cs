// Stand-in for the engine's object world (UnityEngine): registry, activation, component adding, destruction, scenes.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Exception> errors = new List<Exception>();
        internal static GameObject constructing;
        internal static string activeScene = "";
        internal static string pendingScene;
        internal static bool quitRequested, quitHandled;

        internal static void Register(GameObject g) { objects.Add(g); }

        internal static bool IsAsset(GameObject g)
        {
            Transform t = g.tf;
            while (t.parentTf != null) t = t.parentTf;
            return t.go.assetRoot;
        }
        static bool IsLiveActive(GameObject g) { return !g.destroyed && !IsAsset(g) && g.activeInHierarchy; }

        internal static List<GameObject> LiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in objects)
                if (!g.destroyed && !IsAsset(g)) list.Add(g);
            return list;
        }

        // Live (non-asset) objects of that type; only those on active objects unless includeInactive.
        internal static List<Object> FindLive(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in LiveObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { found.Add(g); continue; }
                foreach (Component c in g.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        // Every object of that type: assets, inactive objects and registered resources too.
        internal static List<Object> FindAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in objects)
            {
                if (g.destroyed) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (Component c in g.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            foreach (Object o in resources.Values)
                if (!o.destroyed && !(o is GameObject) && type.IsInstanceOfType(o) && !found.Contains(o)) found.Add(o);
            return found;
        }

        // Logged on one line: type, message, inner causes, and the top frames of the innermost one.
        internal static void Report(Exception e)
        {
            errors.Add(e);
            string text = e.GetType().Name + ": " + e.Message;
            Exception inner = e;
            while (inner.InnerException != null)
            {
                inner = inner.InnerException;
                text += " ---> " + inner.GetType().Name + ": " + inner.Message;
            }
            if (inner.StackTrace != null)
            {
                string[] lines = inner.StackTrace.Split('\n');
                for (int i = 0; i < lines.Length && i < 4; i++) text += " |" + lines[i].TrimEnd();
            }
            Debug.Write("[Exception] ", text);
        }

        // ---- components and activation
        internal static Component AddComponent(GameObject g, Type type)
        {
            if (g == null || g.destroyed) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a concrete component type");
                return null;
            }
            if (type == typeof(Transform)) return g.tf;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in req.Types())
                    if (t != null && g.GetComponent(t) == null) AddComponent(g, t);

            GameObject prev = constructing;
            constructing = g;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); throw; }
            finally { constructing = prev; }
            c.go = g;
            g.components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Add(mb);
                if (IsLiveActive(g)) Awaken(mb);
            }
            return c;
        }

        // Awake once, then OnEnable if enabled (the object is live and active).
        static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Callbacks.Call(mb, "Awake");
            }
            if (mb.enabledFlag && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enableCalled = true;
                Callbacks.Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Callbacks.Call(mb, "OnDisable");
        }

        // g has just become active in the hierarchy.
        internal static void Activate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                Awaken(mb);
                if (!g.activeInHierarchy || g.destroyed) return;
            }
            foreach (Transform child in g.tf.children.ToArray())
                if (child.go.activeSelfFlag && !child.go.destroyed && g.activeInHierarchy) Activate(child.go);
        }

        // g has just stopped being active in the hierarchy: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                Disable(mb);
                Coroutines.StopAll(mb);
            }
            foreach (Transform child in g.tf.children.ToArray())
                if (child.go.activeSelfFlag) Deactivate(child.go);
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.activeSelfFlag == value) return;
            bool was = IsLiveActive(g);
            g.activeSelfFlag = value;
            bool now = IsLiveActive(g);
            if (!was && now) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledFlag == value) return;
            b.enabledFlag = value;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || b.go == null || !IsLiveActive(b.go) || mb.destroyed) return;
            if (value) Awaken(mb);
            else Disable(mb);
        }

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (p != null && p.IsChildOf(t))
            {
                Debug.LogError("SetParent: '" + t.name + "' cannot become a child of its own descendant");
                return;
            }
            bool was = IsLiveActive(t.go);
            t.SetParentRaw(p, worldPositionStays);
            bool now = IsLiveActive(t.go);
            if (!was && now) Activate(t.go);
            else if (was && !now) Deactivate(t.go);
        }

        // ---- destruction
        internal static void QueueDestroy(Object o, float delay)
        {
            if ((object)o == null || o.destroyed) return;
            GameObject g = o as GameObject ?? (o is Component ? ((Component)o).go : null);
            if (g != null && IsAsset(g))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss: " + o.name);
                return;
            }
            if (delay > 0f) delayedDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
            else if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
        }

        // End of frame: every Destroy whose time has come.
        internal static void ProcessDestroys()
        {
            for (int i = delayedDestroys.Count - 1; i >= 0; i--)
            {
                if (Time.time < delayedDestroys[i].Value) continue;
                destroyQueue.Add(delayedDestroys[i].Key);
                delayedDestroys.RemoveAt(i);
            }
            for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            Compact();
        }

        internal static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject) DestroyGameObject((GameObject)o);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component) DestroyComponent((Component)o);
            else o.destroyed = true;
        }

        static void DestroyGameObject(GameObject g)
        {
            if (IsLiveActive(g)) DisableTree(g);
            DestroyCallbacks(g);
            if (g.destroyed) return;
            MarkDestroyed(g);
            if (g.tf.parentTf != null) g.tf.parentTf.children.Remove(g.tf);
        }

        static void DisableTree(GameObject g)
        {
            foreach (Transform child in g.tf.children.ToArray())
                if (child.go.activeSelfFlag && !child.go.destroyed) DisableTree(child.go);
            foreach (Component c in g.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed) Disable(mb);
            }
        }

        static void DestroyCallbacks(GameObject g)
        {
            foreach (Transform child in g.tf.children.ToArray())
                if (!child.go.destroyed) DestroyCallbacks(child.go);
            foreach (Component c in g.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || !mb.awoken) continue;
                Coroutines.StopAll(mb);
                Callbacks.Call(mb, "OnDestroy");
            }
        }

        internal static void Forget(GameObject g) { MarkDestroyed(g); }

        static void MarkDestroyed(GameObject g)
        {
            foreach (Transform child in g.tf.children.ToArray()) MarkDestroyed(child.go);
            foreach (Component c in g.components)
            {
                c.destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) { Coroutines.StopAll(mb); mb.enableCalled = false; }
            }
            g.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                Coroutines.StopAll(mb);
                if (mb.awoken && !mb.destroyed) Callbacks.Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            if (c.go != null) c.go.components.Remove(c);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target is Component ? ((Component)target).go : null);
            if (g == null) return;
            if (g.tf.parentTf != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            g.keepOnLoad = true;
        }

        // ---- scenes
        internal static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.tf.parentTf == null && !g.assetRoot && !g.keepOnLoad) DestroyNow(g);
            Compact();
            activeScene = name;
            Time.levelLoadTime = Time.time;
            Action build;
            if (scenes.TryGetValue(name, out build)) build();
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
        }

        // ---- the start of every Step: pending Start calls
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || mb.destroyed || !mb.awoken || !mb.enabledFlag || !IsLiveActive(mb.go)) continue;
                    mb.started = true;
                    any = true;
                    System.Collections.IEnumerator r = Callbacks.Call(mb, "Start") as System.Collections.IEnumerator;
                    if (r != null) mb.startRoutine = Coroutines.Start(mb, r, "Start");
                }
                if (!any) break;
            }
        }

        internal static void CallOnAll(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.enabledFlag || !IsLiveActive(mb.go)) continue;
                Callbacks.Call(mb, name, args);
            }
        }

        // Application messages go to every awoken script of a live object, active or not.
        internal static void SendToAll(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && !IsAsset(mb.go)) Callbacks.Call(mb, name, args);
        }
    }
}
