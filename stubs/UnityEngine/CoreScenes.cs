// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes registered in code by the start, loaded by name or build index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return Engine.Objects.Where(go => go && go.transform.parent == null && go.sceneData == d).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> Registered = new List<(string, Action)>();
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        internal static SceneData ActiveData;

        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));

        // LoadScene is made at the end of the frame that asked for it, as in Unity.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Now(LoadSceneAsync(sceneName, mode));
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Now(LoadSceneAsync(sceneBuildIndex, mode));
        static void Now(AsyncOperation op) { if (op != null) op.progress = 0.9f; }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(Registered.FindIndex(r => r.name == sceneName), mode, sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(sceneBuildIndex, mode, "#" + sceneBuildIndex);

        static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode, string asked)
        {
            if (index < 0 || index >= Registered.Count)
            {
                Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((index, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(loaded.FirstOrDefault(s => s.name == sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene.data);

        static AsyncOperation Unload(SceneData data)
        {
            // The unload happens at once here: the roots are destroyed and the returned operation
            // is already finished, whereas Unity's UnloadSceneAsync completes over later frames.
            // This stub also unloads the last loaded scene, which Unity refuses with an error and
            // a null result.
            if (data == null || !loaded.Contains(data)) return null;
            foreach (var go in new Scene(data).GetRootGameObjects()) Engine.DestroyNow(go);
            data.loaded = false;
            loaded.Remove(data);
            if (ActiveData == data) ActiveData = loaded.FirstOrDefault();
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }

        // Each frame a pending load gains progress (up to 0.9 while activation is held back).
        internal static void Progress()
        {
            // Progress here rises by a fixed 0.3 each frame, not with real loading work as in
            // Unity, so a new load reaches 0.9 after three calls.
            foreach (var p in pending) if (!p.op.isDone) p.op.progress = Math.Min(0.9f, p.op.progress + 0.3f);
        }

        // At the end of a frame, the loads whose progress is complete and whose activation is allowed are made.
        internal static void LoadPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.op.progress < 0.9f || !p.op.allowSceneActivation) continue;
                pending.Remove(p);
                Load(p.index, p.mode);
                p.op.Finish();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToArray()) Unload(s);
            var data = new SceneData { name = Registered[index].name, buildIndex = index, loaded = true };
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || ActiveData == null) ActiveData = data;
            Engine.BuildingScene = data;
            Engine.Suspend++;
            try { Registered[index].build(); }
            finally { Engine.Suspend--; Engine.BuildingScene = null; }
            Engine.FlushWake();
        }

        internal static void Reset()
        {
            loaded.Clear(); pending.Clear(); ActiveData = null;
        }
    }
}
