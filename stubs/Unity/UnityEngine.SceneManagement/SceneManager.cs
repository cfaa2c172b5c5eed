// Stand-in for UnityEngine.SceneManagement: LoadScene takes effect at the end of the frame and the
// host (the Player, EngineHost.SceneBuilder) builds the named scene. Part of the Unity stand-in.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => EngineHost.SceneIndexes.Count;
        public static Scene GetActiveScene() => EngineHost.ActiveSceneValue;
        public static void LoadScene(string sceneName) => EngineHost.RequestSceneLoad(sceneName);
        /// <summary>
        /// The mode is ignored, so an Additive load still replaces the current scene, unlike Unity,
        /// which adds the new scene beside the ones already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.RequestSceneLoad(sceneName);
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (var pair in EngineHost.SceneIndexes) if (pair.Value == sceneBuildIndex) { EngineHost.RequestSceneLoad(pair.Key); return; }
            throw new ArgumentException("Scene with build index " + sceneBuildIndex + " is not known");
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            EngineHost.RequestSceneLoad(sceneName);
            loadedOps.Add(op);
            return op;
        }
        static readonly System.Collections.Generic.List<AsyncOperation> loadedOps = new System.Collections.Generic.List<AsyncOperation>();
        internal static void RaiseLoaded(Scene s)
        {
            foreach (var op in loadedOps.ToArray()) op.Complete();
            loadedOps.Clear();
            sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine
{
    public struct Scene
    {
        readonly string sceneName;
        readonly int index;
        internal Scene(string name, int index) { sceneName = name; this.index = index; }
        public string name => sceneName ?? "";
        public int buildIndex => index;
        public bool isLoaded => sceneName != null;
        public bool IsValid() => sceneName != null;
        /// <summary>
        /// Gives every live root in the process, DontDestroyOnLoad objects included, whereas Unity
        /// gives only the roots that belong to this scene.
        /// </summary>
        public GameObject[] GetRootGameObjects() => EngineHost.RootObjects();
        public static bool operator ==(Scene a, Scene b) => a.sceneName == b.sceneName;
        public static bool operator !=(Scene a, Scene b) => a.sceneName != b.sceneName;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => (sceneName ?? "").GetHashCode();
    }
}
