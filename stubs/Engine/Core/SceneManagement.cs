// Stand-in for the Unity engine's scene loading: LoadScene by index or name; the host creates each scene's roots.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        public bool isLoaded { get { return _valid; } }
        internal bool _valid;
        /// <summary>False for a prefab asset's scene.</summary>
        public bool IsValid() { return _valid; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>The scenes in build order.</summary>
        public static string[] SceneNames = { "Title", "Game" };
        /// <summary>Set by the host: creates the root objects of the scene with the given build index.</summary>
        public static Action<int> CreateRoots;
        static int _active;

        public static int sceneCountInBuildSettings { get { return SceneNames.Length; } }
        public static Scene GetActiveScene() { return new Scene { buildIndex = _active, name = SceneNames[_active], _valid = true }; }
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) { LoadScene(Array.IndexOf(SceneNames, sceneName)); }
        /// <summary>As in Unity, the scene is loaded at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            PlayerLoop.NextFrame(() => Load(sceneBuildIndex));
        }
        internal static void Load(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= SceneNames.Length) throw new ArgumentException("Scene " + sceneBuildIndex + " is not in the build");
            foreach (var go in PlayerLoop.Objects.Where(g => g.transform.parent == null && !g._keepOnLoad && !g._isAsset).ToArray())
                PlayerLoop.DestroyNow(go);
            _active = sceneBuildIndex;
            Time.LevelLoaded();
            CreateRoots?.Invoke(sceneBuildIndex);
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { isDone = false };
            PlayerLoop.NextFrame(() => { Load(sceneBuildIndex); op.Complete(); });
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(Array.IndexOf(SceneNames, sceneName)); }
        internal static void Reset() { _active = 0; sceneLoaded = null; }
    }
}
