// Stand-in for the engine's object lifecycle (UnityEngine): AddComponent, Awake/OnEnable/OnDisable, parenting, destruction.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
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
    }
}
