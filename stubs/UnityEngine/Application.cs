// Stand-in for the engine's Application (UnityEngine): data and save folders, platform facts, Quit.
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        // The folder that holds Game.sln, found from the current directory, then from the program's folder,
        // then (for builds whose output lies outside the repo) from where this file was compiled.
        static string Root()
        {
            string found = FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory) ?? FindUp(SourceDir());
            if (found != null) return found;
            string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (!string.IsNullOrEmpty(data)) return Path.GetDirectoryName(Path.GetFullPath(data).TrimEnd('/', '\\'));
            return Directory.GetCurrentDirectory();
        }

        static string SourceDir([CallerFilePath] string file = "")
        {
            return string.IsNullOrEmpty(file) ? null : Path.GetDirectoryName(file);
        }

        static string FindUp(string dir)
        {
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return null;
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
            return null;
        }

        static string Clean(string p) { return p.Replace('\\', '/').TrimEnd('/'); }

        public static string dataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return Clean(!string.IsNullOrEmpty(env) ? Path.GetFullPath(env) : Path.Combine(Root(), "Assets"));
            }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                string path = Clean(!string.IsNullOrEmpty(env) ? Path.GetFullPath(env) : Path.Combine(Root(), "save"));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isEditor { get { return false; } }
        public static string productName { get { return "Word Game"; } }
        public static string version { get { return "1.0"; } }

        // The in-process server stand-in answers, so the network counts as reachable.
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void OpenURL(string url) { Debug.Write("[OpenURL] ", url); }

        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

        // Sets EngineHost.QuitRequested; OnApplicationQuit is sent at the end of the frame.
        public static void Quit() { Engine.quitRequested = true; }
    }
}
