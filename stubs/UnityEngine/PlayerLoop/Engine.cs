// Stand-in for the engine's object world (UnityEngine): registry, finds, scenes, Start calls, error reports.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal static bool paused;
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
        internal static bool IsLiveActive(GameObject g) { return !g.destroyed && !IsAsset(g) && g.activeInHierarchy; }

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
            // Unity's Debug.LogException writes the full stack trace over several lines. This stub
            // writes one line: the chain of inner messages and at most four frames of the
            // innermost exception. It also keeps the exception in errors.
            Debug.Write("[Exception] ", text);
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
                    if (r != null) mb.startRoutine = Coroutines.Start(mb, r);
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
