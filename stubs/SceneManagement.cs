// Stand-in for Unity's scene loading (UnityEngine.SceneManagement), written for this project:
// LoadScene clears the scene at the end of the frame and tells the host, which builds the new one.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene active;

        /// <summary>The host builds the scene's objects here; they get Awake when it returns.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        public static Scene GetActiveScene() { return active; }

        internal static void Change()
        {
            Engine.Clear();
            active = new Scene { name = Engine.pendingScene };
            Engine.pendingScene = null;
            Engine.Build(() => sceneLoaded?.Invoke(active, LoadSceneMode.Single));
        }
    }
}
