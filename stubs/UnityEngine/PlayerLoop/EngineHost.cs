// Stand-in for the engine's player loop (UnityEngine), host-facing: the host steps frames and fills scenes and resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 30f;

        // Destroys every object (assets too) and clears scenes, resources, Time, Input, the Random seed, the quit and
        // background flags and the sign-ins: a new run of the program.
        public static void Reset()
        {
            for (int pass = 0; pass < 5 && Engine.objects.Count > 0; pass++)
            {
                foreach (GameObject g in Engine.objects.ToArray())
                    if (!g.destroyed && g.tf.parentTf == null) Engine.DestroyNow(g);
                foreach (GameObject g in Engine.objects.ToArray())
                    if (!g.destroyed) Engine.DestroyNow(g);
                Engine.Compact();
            }
            foreach (GameObject g in Engine.objects) Engine.Forget(g);   // made during the last pass: gone without callbacks
            foreach (Object o in Engine.resources.Values) o.destroyed = true;
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Coroutines.Clear();
            Engine.destroyQueue.Clear();
            Engine.delayedDestroys.Clear();
            Engine.resources.Clear();
            Engine.scenes.Clear();
            Engine.activeScene = "";
            Engine.pendingScene = null;
            Engine.quitRequested = false;
            Engine.quitHandled = false;
            Engine.paused = false;
            Facebook.Unity.FB.loggedIn = false;
            Facebook.Unity.FB.CancelLoginForTest = false;
            VoxelBusters.NativePlugins.LocalUser.signedIn = false;
            Engine.errors.Clear();
            Time.Reset();
            Input.Reset();
            Random.InitState(Random.DefaultSeed);
            AudioListener.volume = 1f;
            UnityEngine.Networking.NetworkServer.active = false;
            UnityEngine.Networking.NetworkClient.active = false;
        }

        // One frame of the player loop; while the app is in the background only real time passes.
        public static void Step()
        {
            if (Engine.paused)
            {
                Time.AdvanceRealtime(FrameTime);
                return;
            }
            Time.Advance(FrameTime);
            Input.BeginFrame();
            Engine.RunStarts();
            Engine.CallOnAll("Update");
            Coroutines.ResumeFrame();
            Engine.CallOnAll("LateUpdate");
            Coroutines.ResumeEndOfFrame();
            Engine.ProcessDestroys();
            if (Engine.quitRequested && !Engine.quitHandled)
            {
                Engine.quitHandled = true;
                Engine.SendToAll("OnApplicationQuit");
            }
            Engine.LoadPendingScene();
        }

        // Steps until that many real (unscaled) seconds have passed.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames; i++) Step();
        }

        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            float start = Time.realtimeSinceStartup;
            while (!cond())
            {
                if (Time.realtimeSinceStartup - start >= maxSeconds - 1e-4f) return false;
                Step();
            }
            return true;
        }

        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        // GameObjects registered here become assets (see MarkAsset) if they are not already.
        public static void RegisterResource(string path, Object asset)
        {
            GameObject g = asset as GameObject ?? (asset is Component ? ((Component)asset).go : null);
            if (g != null && !Engine.IsAsset(g)) MarkAsset(g.transform.root.gameObject);
            Engine.resources[path] = asset;
        }

        // The hierarchy becomes an asset (a prefab): no callbacks, survives scene loads, not found by finds.
        public static void MarkAsset(GameObject root)
        {
            if (root.transform.parent != null) Debug.LogWarning("MarkAsset: '" + root.name + "' is not a root object");
            root.assetRoot = true;
        }

        // Live (non-asset, non-destroyed) objects, inactive ones too.
        public static IEnumerable<GameObject> SceneObjects() { return Engine.LiveObjects(); }

        public static bool QuitRequested { get { return Engine.quitRequested; } }

        public static void SetMouse(Vector3 screenPosition, bool buttonDown) { Input.SetMouse(screenPosition, buttonDown); }

        public static void PressKey(KeyCode key) { Input.Press(key); }

        // Start ran and, if it was an IEnumerator, that coroutine ended.
        public static bool StartFinished(MonoBehaviour b)
        {
            if ((object)b == null || !b.started) return false;
            return b.startRoutine == null || b.startRoutine.done;
        }

        // ---- additions beyond the contract (host/tests may use them)

        // Exceptions thrown by callbacks and coroutines since Reset (each was also logged).
        public static IList<Exception> Exceptions { get { return Engine.errors; } }

        // Whether DontDestroyOnLoad keeps that object across scene loads (the host tears the scene down first on quit).
        public static bool KeptOnLoad(GameObject go) { return go.keepOnLoad; }

        // How many coroutines of that behaviour are still running (the obfuscator's coroutine demo).
        public static int RunningCoroutines(MonoBehaviour b) { return Coroutines.all.FindAll(c => c.owner == b && !c.done).Count; }

        // The app goes to the background (true) or comes back (false): OnApplicationPause, then OnApplicationFocus.
        public static void ApplicationPause(bool paused)
        {
            Engine.paused = paused;
            Engine.SendToAll("OnApplicationPause", paused);
            Engine.SendToAll("OnApplicationFocus", !paused);
        }
    }
}
