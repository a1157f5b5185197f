// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built by registered builders, loads completing on a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone => done;
        public float progress => done ? 1f : (allowSceneActivation ? 0f : 0.9f);
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    internal sealed class SceneData
    {
        static int lastHandle;
        internal readonly string name;
        internal readonly int handle = ++lastHandle;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool loaded;
        internal SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null && data.loaded;

        public GameObject[] GetRootGameObjects()
        {
            if (!IsValid()) throw new ArgumentException("The scene is invalid.");
            return data.roots.ToArray();
        }
    }

    public static class SceneManager
    {
        sealed class Pending
        {
            public string name;
            public LoadSceneMode mode;
            public bool unload;
            public AsyncOperation op;
        }

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<Pending> pending = new List<Pending>();
        static SceneData active;
        static SceneData building;
        // Holds the roots marked DontDestroyOnLoad; not counted among the loaded scenes.
        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad") { loaded = true };

        // The builder creates the scene's objects when a scene of that name loads.
        public static void RegisterBuilder(string sceneName, Action builder) => builders[sceneName] = builder;

        public static int sceneCount => scenes.Count;

        public static Scene GetActiveScene() => new Scene(Active);

        public static Scene GetSceneByName(string name)
        {
            foreach (var s in scenes)
                if (s.name == name) return new Scene(s);
            return default;
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        // Single unloads every scene (DontDestroyOnLoad roots survive); Additive adds one. Either way
        // the scene is built at the start of the next Tick, and the operation is then done.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add(new Pending { name = sceneName, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!GetSceneByName(sceneName).IsValid())
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            // as in Unity: the last loaded scene is never unloaded (a reload of the same name keeps the new one)
            if (scenes.Count < 2)
            {
                Debug.LogError("Unloading the last loaded scene " + sceneName + " is not supported.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new Pending { name = sceneName, unload = true, op = op });
            return op;
        }

        // Moves the roots of the source into the destination; the source is unloaded.
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            if (!sourceScene.IsValid() || !destinationScene.IsValid()) throw new ArgumentException("MergeScenes: a scene is invalid.");
            if (sourceScene.data == destinationScene.data) return;
            foreach (var root in sourceScene.data.roots.ToArray()) MoveRoot(root, destinationScene.data);
            Unload(sourceScene.data);
            if (active == sourceScene.data) active = destinationScene.data;
        }

        internal static SceneData Active
        {
            get
            {
                if (active == null || !active.loaded)
                {
                    active = scenes.Count > 0 ? scenes[0] : NewScene("");
                }
                return active;
            }
        }

        static SceneData NewScene(string name)
        {
            var s = new SceneData(name) { loaded = true };
            scenes.Add(s);
            return s;
        }

        static void Unload(SceneData s)
        {
            foreach (var root in s.roots.ToArray()) Object.DestroyImmediate(root);
            s.loaded = false;
            scenes.Remove(s);
        }

        // A new root goes to the scene being built, else the active scene; while a Resources factory
        // runs it is an asset instead (in no scene, never awake).
        internal static void AddNewRoot(GameObject go)
        {
            if (Resources.creatingAsset > 0)
            {
                go.asset = true;
                return;
            }
            go.sceneData = building ?? Active;
            go.sceneData.roots.Add(go);
        }

        internal static void MoveRoot(GameObject go, SceneData to)
        {
            go.sceneData?.roots.Remove(go);
            go.sceneData = to;
            to.roots.Add(go);
        }

        internal static IEnumerable<GameObject> AllRoots()
        {
            foreach (var s in scenes.ToArray())
                foreach (var r in s.roots.ToArray()) yield return r;
            foreach (var r in DontDestroyScene.roots.ToArray()) yield return r;
        }

        // Called at the start of each Tick: runs the loads and unloads asked for before it.
        internal static void ProcessPending()
        {
            var batch = pending.ToArray();
            int doneCount = 0;
            foreach (var p in batch)
            {
                // A load held by allowSceneActivation = false holds the ones after it too.
                if (!p.op.allowSceneActivation) break;
                doneCount++;
                if (p.unload)
                {
                    var s = GetSceneByName(p.name);
                    if (s.IsValid()) Unload(s.data);
                }
                else Load(p.name, p.mode);
                p.op.done = true;
            }
            pending.RemoveRange(0, doneCount);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToArray()) Unload(s);
            var scene = NewScene(name);
            if (mode == LoadSceneMode.Single) active = scene;
            builders.TryGetValue(name ?? "", out var builder);
            if (builder == null) return;
            var previous = building;
            building = scene;
            FrameLoop.BeginBatch();
            try { builder(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                building = previous;
                FrameLoop.EndBatch();
            }
        }

        internal static void ResetScenes()
        {
            foreach (var s in scenes.ToArray()) Unload(s);
            foreach (var r in DontDestroyScene.roots.ToArray()) Object.DestroyImmediate(r);
            DontDestroyScene.roots.Clear();
            pending.Clear();
            active = null;
            building = null;
        }
    }
}
