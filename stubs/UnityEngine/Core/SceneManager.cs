// Stand-in for Unity's UnityEngine.SceneManagement: scenes hold only what code creates; loading unloads what DontDestroyOnLoad doesn't keep.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal int Handle => m_Handle;
        public int handle => m_Handle;
        SceneManager.SceneData Data => SceneManager.Get(handle);

        public string name => Data?.name;
        public string path => Data == null ? null : "Assets/Scenes/" + Data.name + ".unity";
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data != null && Data.isLoaded;
        public bool IsValid() => Data != null;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            GetRootGameObjects(roots);
            return roots.ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (!isLoaded) return;
            foreach (var go in Engine.Objects)
                if (!go.destroyed && !go.assetRoot && go.transform.parent == null && go.sceneHandle == handle) rootGameObjects.Add(go);
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
        public override string ToString() => name ?? "";
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public int handle; public string name; public int buildIndex; public bool isLoaded; }

        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<string> buildNames = new List<string>();
        static int nextHandle;
        static SceneData active, dontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() => ResetScenes();

        internal static void ResetScenes()
        {
            loaded.Clear();
            buildNames.Clear();
            dontDestroy = null;
            active = NewScene("Untitled", -1);
            loaded.Add(active);
        }

        static SceneData NewScene(string name, int buildIndex) => new SceneData { handle = ++nextHandle, name = name, buildIndex = buildIndex, isLoaded = true };

        internal static SceneData Get(int handle)
        {
            if (handle == 0) return null;
            foreach (var s in loaded) if (s.handle == handle) return s;
            return dontDestroy != null && dontDestroy.handle == handle ? dontDestroy : null;
        }
        internal static int ActiveHandle => active.handle;
        internal static int DontDestroyHandle => (dontDestroy ??= NewScene("DontDestroyOnLoad", -1)).handle;
        internal static string ActiveName => active.name;

        static int BuildIndexOf(string name)
        {
            int i = buildNames.IndexOf(name);
            if (i < 0) { buildNames.Add(name); i = buildNames.Count - 1; }
            return i;
        }
        static string NameOfIndex(int index)
        {
            while (buildNames.Count <= index) buildNames.Add("Scene" + buildNames.Count);
            return buildNames[index];
        }

        public static int sceneCount => loaded.Count;
        public static int sceneCountInBuildSettings => buildNames.Count;
        public static Scene GetActiveScene() => new Scene(active.handle);
        public static bool SetActiveScene(Scene scene)
        {
            var d = Get(scene.Handle);
            if (d == null || !d.isLoaded || d == dontDestroy) return false;
            var old = GetActiveScene();
            active = d;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(loaded[index].handle);
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in loaded) if (string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase) || "Assets/Scenes/" + s.name + ".unity" == name) return new Scene(s.handle); // names compare ignoring case, as in Unity
            return default;
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var s in loaded) if (s.buildIndex == buildIndex) return new Scene(s.handle);
            return default;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestSceneLoad(sceneName, mode, null);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOfIndex(sceneBuildIndex), mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.RequestSceneLoad(sceneName, mode, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOfIndex(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOfIndex(sceneBuildIndex), mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = Get(scene.Handle);
            if (d == null || d == dontDestroy || loaded.Count <= 1) return null;
            var op = new AsyncOperation();
            Unload(d);
            if (active == d) active = loaded[0];
            op.Complete();
            return op;
        }

        static void Unload(SceneData d)
        {
            foreach (var go in Engine.Objects.ToArray())
                if (!go.destroyed && !go.assetRoot && go.transform.parent == null && go.sceneHandle == d.handle) Engine.DestroyNow(go);
            d.isLoaded = false;
            loaded.Remove(d);
            sceneUnloaded?.Invoke(new Scene(d.handle));
        }

        // Does the load itself (called by Engine at the right moment).
        internal static void PerformLoad(string name, LoadSceneMode mode)
        {
            var d = NewScene(name, BuildIndexOf(name));
            if (mode == LoadSceneMode.Single)
            {
                foreach (var old in loaded.ToArray()) Unload(old);
                var previous = GetActiveScene();
                loaded.Add(d);
                active = d;
                Time.levelLoadTimeD = Time.timeD;
                activeSceneChanged?.Invoke(previous, new Scene(d.handle));
            }
            else loaded.Add(d);
            Console.WriteLine("[StandIn] scene loaded: " + name);
            try { sceneLoaded?.Invoke(new Scene(d.handle), mode); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
