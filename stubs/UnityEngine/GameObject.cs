// Stand-in for UnityEngine (Unity engine): GameObject, Component, Transform and RectTransform.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        // Only meaningful on roots: the scene holding the root, or the asset mark (not in any scene).
        internal SceneData sceneData;
        internal bool asset;
        Transform tr;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Init(null);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        GameObject(string name, Transform parent, bool unused)
        {
            this.name = name;
            Init(parent);
        }

        internal static GameObject Create(string name, Transform parent) => new GameObject(name, parent, false);

        // Every object gets a RectTransform, so GetComponent<RectTransform>() works on any of them.
        void Init(Transform parent)
        {
            // Unity gives a new GameObject a plain Transform, so there
            // GetComponent<RectTransform>() on a non-UI object gives null. Here every object is
            // given the RectTransform made on this line, so that call finds it.
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            if (parent != null)
            {
                tr.parentT = parent;
                parent.children.Add(tr);
            }
            else SceneManager.AddNewRoot(this);
        }

        public Transform transform => tr;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        public Scene scene => new Scene(RootObject.sceneData);

        internal GameObject RootObject => tr.root.go;
        // Alive, in a scene (not an asset) and active: only such objects get messages.
        internal bool IsLive => !destroyed && !RootObject.asset && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool before = IsLive;
            activeSelfFlag = value;
            // Unity writes nothing on SetActive. This stub prints a screen line with the object's
            // path and "shown" or "hidden" for each change on an object whose root is not the
            // asset mark.
            if (!RootObject.asset) StandInScreen.Print(StandIn.PathOf(this), value ? "shown" : "hidden");
            bool after = IsLive;
            if (before != after) PropagateActive(this, after);
        }

        internal static void PropagateActive(GameObject g, bool active)
        {
            foreach (var c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (active) mb.Activate();
                    else mb.Deactivate();
                }
            }
            foreach (var child in g.tr.children.ToArray())
                if (child.go.activeSelfFlag) PropagateActive(child.go, active);
        }

        // This object and its descendants, depth first, parents before children.
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in tr.children.ToArray())
                foreach (var g in child.go.Tree())
                    yield return g;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // Matches the component's type by full name or short name.
        public Component GetComponent(string type)
        {
            foreach (var c in components)
                if (c.GetType().FullName == type || c.GetType().Name == type) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            foreach (var g in Tree())
            {
                if (!g.activeInHierarchy) continue;
                var c = g.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        internal T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            foreach (var g in Tree())
                if (g.activeInHierarchy) list.AddRange(g.GetComponents<T>());
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Honours [RequireComponent]; Awake and OnEnable run at once on an active object (at the end of
        // a scene build or Instantiate while one runs), Start before the object's first Update.
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return tr;
            foreach (RequireComponentAttribute req in componentType.GetCustomAttributes(typeof(RequireComponentAttribute), true))
                if (req.required != null && GetComponent(req.required) == null) AddComponent(req.required);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            (c as MonoBehaviour)?.Activate();
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) FrameLoop.Register(mb);
        }

        // Calls the named method on every MonoBehaviour of this object (any visibility).
        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                var m = Messages.Find(c.GetType(), methodName, 1, typeof(object));
                object[] args = new[] { value };
                if (m == null || (value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                {
                    m = Messages.Find(c.GetType(), methodName, 0, typeof(object));
                    args = null;
                }
                if (m == null) continue;
                received = true;
                Messages.Call(mb, m, args);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        // A name without '/' is searched everywhere, a path from the roots; active objects only.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/")) return StandIn.FindPath(name.TrimStart('/'));
            foreach (var root in SceneManager.AllRoots())
                foreach (var g in root.Tree())
                    if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (IsLive) PropagateActive(this, false);
            var tree = new List<GameObject>(Tree());
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    c.Teardown();
            foreach (var g in tree)
            {
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
            if (tr.parentT != null) tr.parentT.children.Remove(tr);
            else sceneData?.roots.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public Transform transform => go?.transform;
        public GameObject gameObject => go;

        public T GetComponent<T>() => go == null ? default : go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go == null ? default : go.GetComponentInChildren<T>();
        public T[] GetComponents<T>() => go == null ? new T[0] : go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => go == null ? new T[0] : go.GetComponentsInChildren<T>();

        // Engine-side teardown before the component goes (OnDisable/OnDestroy for behaviours).
        internal virtual void Teardown() { }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            Teardown();
            go?.components.Remove(this);
            destroyed = true;
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// The stub keeps only these local values. Unity's Transform also works out world position
        /// and rotation through its parents, and this one has no members for them.
        /// </summary>
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentT != null) t = t.parentT;
                return t;
            }
        }

        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);

        // Positions are plain values, so worldPositionStays changes nothing.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            for (var t = p; t != null; t = t.parentT)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: '" + name + "' cannot be its own ancestor.");
                    return;
                }
            }
            bool before = go.IsLive;
            GameObject oldRoot = go.RootObject;
            if (parentT != null) parentT.children.Remove(this);
            else
            {
                oldRoot.sceneData?.roots.Remove(go);
                go.sceneData = null;
            }
            parentT = p;
            if (p != null) p.children.Add(this);
            else
            {
                go.asset = oldRoot.asset;
                go.sceneData = oldRoot.sceneData;
                go.sceneData?.roots.Add(go);
            }
            bool after = go.IsLive;
            if (before != after) GameObject.PropagateActive(go, after);
        }

        // '/'-separated names of children, inactive ones included.
        public Transform Find(string n)
        {
            if (n == null) return null;
            return FindIn(this, n.Split('/'), 0);
        }

        static Transform FindIn(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            foreach (var child in t.children)
            {
                if (child.go.name != parts[i]) continue;
                var found = FindIn(child, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Unity derives rect from the anchors and pivot, and its size equals sizeDelta only when
        /// the anchors meet. This stub always centres a sizeDelta-sized rect on the origin, as for
        /// a centre pivot: a sizeDelta of (100, 40) gives x -50, y -20, width 100, height 40.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
