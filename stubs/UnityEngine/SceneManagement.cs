// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built by registered builders, loads completing on a later frame;
// and for the scene files themselves: SceneSpec builds objects from plain spec lines (a bundle's <scene>.unity entry, src/Scenes.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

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

        // A root of that name in the scene being built (null outside a build).
        internal static Transform BuildingRoot(string name) => building?.roots.Find(r => r.name == name)?.transform;

        public static int sceneCount => scenes.Count;

        public static Scene GetActiveScene() => new Scene(Active);

        public static Scene GetSceneByName(string name)
        {
            foreach (var s in scenes)
                if (s.name == name) return new Scene(s);
            return default;
        }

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

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A spec is "[~|!]path[:Component,Component...]", the path relative to the object it is built
    /// under (a root of the scene being built when none); missing parents are made blank. "~" starts
    /// the object hidden through its CanvasGroup (alpha 0, no clicks: a panel or widget the code
    /// shows later); "!" starts it inactive. A bind "field=value" sets a serialized field of the
    /// object's components: an object path ("." = itself) for a GameObject or component field, an
    /// asset name (loaded from a bundle) for another Object field, else the value itself.
    /// </summary>
    public static class SceneSpec
    {
        /// <summary>
        /// Makes specs[0] under parent (a root when null), then specs[1..] under that object; returns it.
        /// </summary>
        public static GameObject Make(GameObject parent, params string[] specs)
        {
            GameObject self = Spec(parent, specs[0]);
            for (int i = 1; i < specs.Length; i++) Spec(self, specs[i]);
            return self;
        }

        /// <summary>
        /// A scene file: one spec a line, or a bind line "path:field=value" for the object at that path.
        /// </summary>
        public static void Build(string text)
        {
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0) continue;
                int eq = line.IndexOf('=');
                if (eq < 0) { Spec(null, line); continue; }
                int colon = line.LastIndexOf(':', eq);
                Bind(Spec(null, line.Substring(0, colon)), line.Substring(colon + 1));
            }
        }

        static GameObject Spec(GameObject parent, string spec)
        {
            char flag = spec[0];
            if (flag == '~' || flag == '!') spec = spec.Substring(1);
            string[] parts = spec.Split(':');
            GameObject go = null;
            Transform at = parent != null ? parent.transform : null;
            foreach (string name in parts[0].Split('/'))
            {
                Transform next = at != null ? at.Find(name) : SceneManager.BuildingRoot(name);
                if (next == null)
                {
                    go = new GameObject(name);
                    if (at != null) go.transform.SetParent(at);
                    next = go.transform;
                }
                at = next;
            }
            go = at.gameObject;
            if (parts.Length > 1)
            {
                foreach (string type in parts[1].Split(','))
                {
                    Component c = go.AddComponent(TypeOf(type));
                    // the serializer never leaves a UnityEvent field null
                    foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                            f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
            if (flag == '~')
            {
                CanvasGroup group = go.GetComponent<CanvasGroup>() ?? go.AddComponent<CanvasGroup>();
                group.alpha = 0;
                group.interactable = false;
                group.blocksRaycasts = false;
            }
            if (flag == '!') go.SetActive(false);
            return go;
        }

        /// <summary>Sets serialized fields of the object's components from "field=value" binds.</summary>
        public static GameObject Bind(GameObject go, params string[] binds)
        {
            foreach (string b in binds)
            {
                string[] kv = b.Split('=', 2);
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    FieldInfo f = mb.GetType().GetField(kv[0]);
                    if (f == null) continue;
                    object value;
                    if (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType))
                    {
                        GameObject target = kv[1] == "." ? go : go.transform.Find(kv[1]).gameObject;
                        value = f.FieldType == typeof(GameObject) ? target : (object)target.GetComponent(f.FieldType);
                    }
                    else if (typeof(Object).IsAssignableFrom(f.FieldType)) value = AssetBundle.LoadedAsset(kv[1], f.FieldType);
                    else value = Convert.ChangeType(kv[1], f.FieldType);
                    f.SetValue(mb, value);
                }
            }
            return go;
        }

        // A component type by its name, in the global namespace or the engine's, in any loaded assembly.
        static Type TypeOf(string name)
        {
            foreach (string ns in new[] { "", "UnityEngine.", "UnityEngine.UI.", "UnityEngine.UI.Extensions." })
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = a.GetType(ns + name);
                    if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
                }
            throw new ArgumentException("no component type " + name);
        }
    }
}
