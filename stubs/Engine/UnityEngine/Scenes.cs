// Stand-in for Unity's scene loading and Resources: a scene is a builder the host registers under
// the scene's name, and Resources.Load returns what the host registered under a path.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static Scene active;
        static bool hooked;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The host registers how each scene is built (its root objects and their components).</summary>
        public static void Register(string name, Action builder) { builders[name] = builder; Hook(); }
        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            EnginePlayer.frameStartActions.Add(ProcessLoads);
            EnginePlayer.pendingWork.Add(() => pending.Count > 0);
        }

        public static Scene GetActiveScene() { return active; }
        /// <summary>
        /// This is always 1, even after additive loads, unlike Unity, which counts every loaded
        /// scene.
        /// </summary>
        public static int sceneCount { get { return 1; } }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(builders.Keys.ElementAt(sceneBuildIndex)); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Hook();
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        /// <summary>Loads the scenes asked for since the last frame, as the player does at the start of the next one.</summary>
        static void ProcessLoads()
        {
            while (pending.Count > 0)
            {
                var (name, mode, op) = pending[0];
                pending.RemoveAt(0);
                LoadNow(name, mode);
                op.Complete();
            }
        }

        /// <summary>Builds a scene at once (the host's first scene).</summary>
        public static void LoadNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Hook();
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var go in GameObject.all.ToList())
                    if (!go.destroyed && !go.isAsset && go.transform.parent == null && !go.persistent) go.DestroyNow();
            Console.WriteLine("Scene loaded: " + name);
            var scene = new Scene { name = name, buildIndex = builders.Keys.ToList().IndexOf(name) };
            if (mode == LoadSceneMode.Single) active = scene;
            using (EnginePlayer.DeferAwake()) build();
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void Reset() { pending.Clear(); active = default; }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        /// <summary>The host registers what a path under Resources/ holds.</summary>
        public static void Register(string path, Object asset) { registry[path] = asset; }

        public static Object Load(string path) { return registry.TryGetValue(path, out var o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path, Type type) { var o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return registry.Where(p => p.Key.StartsWith(path)).Select(p => p.Value).OfType<T>().ToArray();
        }
        /// <summary>
        /// The body is empty, so nothing is unloaded, unlike Unity, which frees the asset from
        /// memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
