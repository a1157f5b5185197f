// Stand-in for UnityEngine (Unity engine): the base Object (names, ids, fake null, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int instanceId = Interlocked.Increment(ref lastId);
        string ownName;
        // Set once the object is really destroyed; from then on it compares equal to null.
        internal bool destroyed;

        // A component's name is its GameObject's name, as in the engine.
        public string name
        {
            get
            {
                if (this is Component c && !ReferenceEquals(c.go, null)) return c.go.name;
                return ownName ?? "";
            }
            set
            {
                if (this is Component c && !ReferenceEquals(c.go, null)) c.go.name = value;
                else ownName = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;

        // Deferred: the object goes at the end of the current frame (the next Tick when called between frames).
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            FrameLoop.QueueDestroy(obj);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t <= 0) { Destroy(obj); return; }
            FrameLoop.AddTimer(null, null, Time.time + t, 0, () => Destroy(obj));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            obj.DestroyNow();
        }

        // Moves the root of the target's hierarchy into the scene that scene loads never unload.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects: " + go.name);
                return;
            }
            SceneManagement.SceneManager.MoveRoot(go, SceneManagement.SceneManager.DontDestroyScene);
        }

        public static Object Instantiate(Object original) => CloneObject(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CloneObject(original, parent);

        public static implicit operator bool(Object exists) => exists != null;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            // Only an object destroyed in this stub compares equal to null; in Unity a
            // MonoBehaviour made with new, which has no engine object behind it, also compares
            // equal to null.
            if (yNull) return x.destroyed;
            if (xNull) return y.destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        /// <summary>
        /// Equals is plain reference equality here, so a destroyed object's Equals(null) is false
        /// even though == null is true; Unity's Equals follows the same rules as ==.
        /// </summary>
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Real destruction; the subclasses add their own teardown.
        internal virtual void DestroyNow() { destroyed = true; }

        // ---- Instantiate ----

        static Object CloneObject(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, out _);
            if (original is Component comp)
            {
                CloneTree(comp.gameObject, parent, out var map);
                return map[comp];
            }
            // Every field of any other Object is copied member by member, whether serialized or
            // not, and lists and arrays stay shared with the original; Unity builds the copy from
            // the serialized fields.
            Object copy = (Object)original.MemberwiseClone();
            copy.instanceId = Interlocked.Increment(ref lastId);
            copy.destroyed = false;
            copy.ownName = original.name + "(Clone)";
            return copy;
        }

        // Copies the hierarchy: new objects and components, serialized fields copied, references that
        // point inside the copied hierarchy redirected to the copies; then Awake/OnEnable on the copies.
        static GameObject CloneTree(GameObject src, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            FrameLoop.BeginBatch();
            try
            {
                GameObject root = CopyObjects(src, parent, map, true);
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, (Component)pair.Value, map);
                foreach (var g in root.Tree())
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb) mb.Activate();
                return root;
            }
            finally { FrameLoop.EndBatch(); }
        }

        static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, bool isRoot)
        {
            var go = GameObject.Create(src.name + (isRoot ? "(Clone)" : ""), parent);
            go.activeSelfFlag = src.activeSelf;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            Transform from = src.transform, to = go.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localEulerAngles = from.localEulerAngles;
            // A RectTransform gets only sizeDelta beyond the local position, rotation and scale;
            // Unity copies all of its serialized values.
            if (from is RectTransform rf && to is RectTransform rt) rt.sizeDelta = rf.sizeDelta;
            map[from] = to;
            foreach (var c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in from.children.ToArray())
                CopyObjects(child.gameObject, to, map, false);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour bf) ((Behaviour)to).enabledFlag = bf.enabledFlag;
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclaredFields(t, from, to, map, t.Assembly == typeof(Object).Assembly);
        }

        // The stand-in's own types copy all their fields. Project types follow the engine's rule: public or
        // [SerializeField] fields of a serializable type are copied; the others keep what the
        // constructor gave them (so no two copies share a list or a state machine).
        static void CopyDeclaredFields(Type t, object from, object to, Dictionary<Object, Object> map, bool all)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!all && ((!f.IsPublic && !f.IsDefined(typeof(SerializeFieldAttribute), false)) || !Serializable(f.FieldType))) continue;
                f.SetValue(to, MapValue(f.GetValue(from), map));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        // References into the copied hierarchy go to the copies; events, arrays, lists and serializable
        // classes are copied by value.
        static object MapValue(object v, Dictionary<Object, Object> map)
        {
            // A struct is returned as it is, so an Object reference in a struct field still points
            // to the original, and a null serializable class field stays null; Unity redirects
            // such references to the copies and gives a null serializable class field a new
            // instance.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is UnityEventBase e) return e.Copy();
            if (v is Array arr)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            Type t = v.GetType();
            if (Serializable(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType) CopyDeclaredFields(b, v, copy, map, false);
                return copy;
            }
            return v;
        }
    }
}
