// Stand-in for the engine's SceneManager (UnityEngine.SceneManagement): scenes are host builders, loaded at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName ?? ""; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }

        // Runs at the end of the current frame (EngineHost.Step): the builder registered under that name.
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
