// Stand-in for UnityEngine.SceneManagement: build scenes a host registers (by index and name, each
// with an optional builder that creates its objects), Single and Additive loads, asynchronous loads
// whose progress climbs over frames and holds at 0.9 while allowSceneActivation is false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        internal bool done;
        public float progress { get { return progressValue; } }
        public bool isDone { get { return done; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// Handlers added after Complete has run are never called here; Unity calls a handler
        /// registered after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { progressValue = 1f; done = true; completed?.Invoke(this); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        /// <summary>
        /// Gives the scene name, while Unity's path is the scene asset's project path ending in
        /// .unity.
        /// </summary>
        public string path { get { return name; } }
        public bool isLoaded { get { return SceneManager.IsLoaded(handle); } }
        public bool IsValid() { return handle != 0; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.All.Where(g => g.transform.parent == null && g.SceneHandle == h).ToArray();
        }
        public int handleValue { get { return handle; } }
        public override bool Equals(object obj) { return obj is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    public static class SceneManager
    {
        class BuildScene { public string name; public Action build; }
        class PendingLoad { public int index; public LoadSceneMode mode; public AsyncOperation op; }

        static readonly SortedDictionary<int, BuildScene> buildScenes = new SortedDictionary<int, BuildScene>();
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static int nextHandle = 1;
        static int activeHandle;
        static int buildingHandle;
        internal const int DontDestroyScene = -1;

        /// <summary>Progress an asynchronous load gains each frame.</summary>
        public static float asyncProgressPerFrame = 0.25f;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Stand-in host call: registers build scene index with its name and the builder that creates its objects.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build = null)
        {
            buildScenes[buildIndex] = new BuildScene { name = name, build = build };
        }

        internal static void ResetScenes()
        {
            loaded.Clear(); pending.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            var first = NewScene(0);
            activeHandle = first.handle;
            buildingHandle = 0;
            Time.LevelLoaded();
        }

        static SceneManager() { ResetScenes(); }

        static Scene NewScene(int index)
        {
            string n = buildScenes.TryGetValue(index, out var b) ? b.name : "Scene" + index;
            var s = new Scene { handle = nextHandle++, name = n, buildIndex = index };
            loaded.Add(s);
            return s;
        }

        internal static int CurrentSceneHandle { get { return buildingHandle != 0 ? buildingHandle : activeHandle; } }
        internal static bool IsLoaded(int handle) { return loaded.Any(s => s.handle == handle); }
        internal static Scene SceneByHandle(int handle)
        {
            if (handle == DontDestroyScene) return new Scene { handle = DontDestroyScene, name = "DontDestroyOnLoad", buildIndex = -1 };
            return loaded.FirstOrDefault(s => s.handle == handle);
        }

        public static int sceneCount { get { return loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return buildScenes.Count == 0 ? 0 : buildScenes.Keys.Max() + 1; } }
        public static Scene GetSceneAt(int index) { return loaded[index]; }
        public static Scene GetActiveScene() { return SceneByHandle(activeHandle); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!IsLoaded(scene.handle)) return false;
            var old = GetActiveScene();
            activeHandle = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneByName(string name) { return loaded.FirstOrDefault(s => s.name == name); }
        public static Scene GetSceneByBuildIndex(int index) { return loaded.FirstOrDefault(s => s.buildIndex == index); }

        static int IndexOf(string sceneName)
        {
            foreach (var pair in buildScenes) if (pair.Value.name == sceneName) return pair.Key;
            // Thrown here; Unity logs this as an error and loads nothing.
            throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName) { LoadScene(IndexOf(sceneName), LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(IndexOf(sceneName), mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation { progressValue = 0.9f };
            pending.Add(new PendingLoad { index = sceneBuildIndex, mode = mode, op = op });
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(IndexOf(sceneName), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(IndexOf(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add(new PendingLoad { index = sceneBuildIndex, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int buildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(buildIndex)); }
        /// <summary>
        /// Unloads and completes within this call, while Unity's unload finishes on a later frame.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Unload(scene);
            op.Complete();
            return op;
        }

        /// <summary>
        /// The last loaded scene is unloaded too, leaving the active handle on a scene no longer
        /// loaded, whereas Unity refuses to unload the last loaded scene.
        /// </summary>
        static void Unload(Scene scene)
        {
            if (!IsLoaded(scene.handle)) return;
            foreach (var root in scene.GetRootGameObjects()) Object.DestroyNow(root);
            loaded.RemoveAll(s => s.handle == scene.handle);
            sceneUnloaded?.Invoke(scene);
            if (activeHandle == scene.handle && loaded.Count > 0) activeHandle = loaded[0].handle;
        }

        // Called once a frame by EngineLoop.
        internal static void StepLoading()
        {
            foreach (var p in pending.ToArray())
            {
                if (!p.op.isDone && p.op.progressValue < 0.9f)
                {
                    p.op.progressValue = Mathf.Min(0.9f, p.op.progressValue + asyncProgressPerFrame);
                    continue;
                }
                if (!p.op.allowSceneActivation) continue;
                pending.Remove(p);
                Perform(p);
            }
        }

        static void Perform(PendingLoad p)
        {
            if (p.mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToArray()) Unload(s);
            var scene = NewScene(p.index);
            var old = GetActiveScene();
            if (p.mode == LoadSceneMode.Single) activeHandle = scene.handle;
            if (buildScenes.TryGetValue(p.index, out var b) && b.build != null)
            {
                int previous = buildingHandle;
                buildingHandle = scene.handle;
                try { b.build(); }
                finally { buildingHandle = previous; }
            }
            if (p.mode == LoadSceneMode.Single) { Time.LevelLoaded(); activeSceneChanged?.Invoke(old, scene); }
            p.op.Complete();
            sceneLoaded?.Invoke(scene, p.mode);
        }
    }
}
