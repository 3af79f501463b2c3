// Stand-in for UnityEngine.SceneManagement: a load takes effect at the end of the frame, destroys
// every root that DontDestroyOnLoad does not keep, then fires sceneLoaded for the host to build
// the scene's objects.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static string pending;
        private static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) { pending = sceneName; }

        public static Scene GetActiveScene() { return active; }

        internal static void LoadPending()
        {
            if (pending == null) return;
            var sceneName = pending;
            pending = null;
            foreach (var root in World.Objects.Where(go => go.transform.parent == null && !go.keepOnLoad).ToArray())
                World.DestroyTree(root);
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
