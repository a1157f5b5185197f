// Stand-in for UnityEngine (Unity engine): Input, plus the stand-in's own console input, screen output and object paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> thisFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextFrame = new HashSet<KeyCode>();

        // A key given by `key <KeyCode>` is down and up within the next frame only.
        public static bool GetKeyUp(KeyCode key) => thisFrame.Contains(key);

        internal static void Press(KeyCode key)
        {
            lock (nextFrame) nextFrame.Add(key);
        }

        internal static void NewFrame()
        {
            thisFrame.Clear();
            lock (nextFrame)
            {
                thisFrame.UnionWith(nextFrame);
                nextFrame.Clear();
            }
        }

        internal static void Clear()
        {
            thisFrame.Clear();
            lock (nextFrame) nextFrame.Clear();
        }
    }

    // The console user: one command a line. Call it on the main thread (between Ticks or via FrameLoop.Post).
    public static class StandInInput
    {
        // "click <path>", "press <path> <seconds>", "key <KeyCode>", "text <path> <value>", "drag <path> <dx> <dy>", "net <type>", "rotate <ScreenOrientation>"; "quit" returns false.
        public static bool Execute(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0) return true;
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (cmd)
            {
                case "quit":
                    return false;
                case "key":
                    if (Enum.TryParse(rest, true, out KeyCode key)) Input.Press(key);
                    else Say("unknown key: " + rest);
                    return true;
                case "click":
                    Click(rest);
                    return true;
                case "press":
                    Press(rest);
                    return true;
                case "text":
                    SetText(rest);
                    return true;
                case "drag":
                    Drag(rest);
                    return true;
                case "net":
                    AndroidJavaObject.ChangeNetwork(rest);
                    return true;
                case "rotate":
                    // the device turned and auto-rotation followed it
                    if (Enum.TryParse(rest, true, out ScreenOrientation turned)) Screen.orientation = turned;
                    else Say("unknown orientation: " + rest);
                    return true;
                default:
                    Say("unknown command: " + line);
                    return true;
            }
        }

        static void Say(string what) => Console.Out.WriteLine("[input] " + what);

        static void Click(string path)
        {
            var go = StandIn.FindPath(path);
            if (go == null)
            {
                Say("no active object at " + path);
                return;
            }
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                {
                    Say(path + " does not take clicks (a CanvasGroup blocks raycasts)");
                    return;
                }
            }
            var data = new PointerEventData();
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        // A held touch: pointer down now, then pointer up and click (the finger lifted on the object,
        // as the event system does) once that many seconds of game time have passed.
        static void Press(string rest)
        {
            int space = rest.LastIndexOf(' ');
            if (space < 0 || !float.TryParse(rest.Substring(space + 1), System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out float seconds))
            {
                Say("usage: press <path> <seconds>");
                return;
            }
            string path = rest.Substring(0, space).Trim();
            var go = StandIn.FindPath(path);
            if (go == null)
            {
                Say("no active object at " + path);
                return;
            }
            var data = new PointerEventData();
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            float end = Time.time + seconds;
            Action release = null;
            release = () =>
            {
                if (go != null && Time.time < end) return;
                FrameLoop.OnFrame -= release;
                if (go == null) return;
                Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            };
            FrameLoop.OnFrame += release;
        }

        // "drag <path> <dx> <dy>": a finger drags the scroll view at that path (or the nearest one above it) by
        // (dx, dy) and lets go: its content moves by that much (a pull down is a negative dy), then the
        // drag handlers get OnDrag with that delta and OnEndDrag.
        static void Drag(string rest)
        {
            string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3 || !float.TryParse(parts[parts.Length - 2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float dx)
                || !float.TryParse(parts[parts.Length - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float dy))
            {
                Say("drag needs <path> <dx> <dy>");
                return;
            }
            string path = string.Join(" ", parts, 0, parts.Length - 2);
            var go = StandIn.FindPath(path);
            if (go == null)
            {
                Say("no active object at " + path);
                return;
            }
            for (var t = go.transform; t != null; t = t.parent)
            {
                var scroll = t.GetComponent<ScrollRect>();
                if (scroll == null || scroll.content == null) continue;
                var p = scroll.content.localPosition;
                scroll.content.localPosition = new Vector3(p.x + dx, p.y + dy, p.z);
                break;
            }
            var data = new PointerEventData { delta = new Vector2(dx, dy) };
            Send<IDragHandler>(go, h => h.OnDrag(data));
            Send<IEndDragHandler>(go, h => h.OnEndDrag(data));
        }

        // Like the event system: the nearest object (self, then parents) with a handler gets the event.
        static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (var c in t.gameObject.GetComponents<T>())
                {
                    if (c is Behaviour b && !b.ActiveAndEnabled) continue;
                    handled = true;
                    try { call(c); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                if (handled) return;
            }
        }

        // The path is the longest leading part of the text that names an active object; the rest is the value.
        static void SetText(string rest)
        {
            GameObject go = null;
            string value = "";
            for (int i = rest.Length; i > 0; i = rest.LastIndexOf(' ', i - 1))
            {
                go = StandIn.FindPath(rest.Substring(0, i));
                if (go != null)
                {
                    value = i < rest.Length ? rest.Substring(i + 1) : "";
                    break;
                }
                if (i - 1 < 0) break;
            }
            if (go == null)
            {
                Say("no active object at " + rest);
                return;
            }
            var field = go.GetComponent<InputField>();
            if (field == null)
            {
                Say("no InputField at " + StandIn.PathOf(go));
                return;
            }
            try
            {
                field.text = value;
                field.onEndEdit.Invoke(field.text);
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // The screen: each line on stdout is one visible change.
    public static class StandInScreen
    {
        static readonly object gate = new object();

        public static void Print(string path, string what)
        {
            lock (gate) Console.Out.WriteLine("[screen] " + path + ": " + what);
        }
    }

    public static class StandIn
    {
        // "root/child/leaf"; the n-th (n >= 2) of same-named active siblings is "name#n".
        public static string PathOf(GameObject go)
        {
            if (go == null) return "";
            var sb = new StringBuilder(Named(go));
            for (var t = go.transform.parent; t != null; t = t.parent) sb.Insert(0, Named(t.gameObject) + "/");
            return sb.ToString();
        }

        static string Named(GameObject go)
        {
            int n = Nth(go);
            return n > 1 ? go.name + "#" + n : go.name;
        }

        // 1 + the active siblings (the roots, for a root) of the same name before it.
        static int Nth(GameObject go)
        {
            int n = 1;
            var parent = go.transform.parent;
            foreach (var s in parent != null ? parent.children.Select(c => c.gameObject) : SceneManager.AllRoots())
            {
                if (ReferenceEquals(s, go)) break;
                if (s.name == go.name && s.activeSelf) n++;
            }
            return n;
        }

        // An active object by its path from a root of any loaded scene.
        internal static GameObject FindPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Split('/');
            foreach (var root in SceneManager.AllRoots())
            {
                if (!Matches(root, parts[0])) continue;
                var found = Walk(root.transform, parts, 1);
                if (found != null) return found.gameObject;
            }
            return null;
        }

        // An active object named by a path part: "name" (the first one the rest of the path is
        // found under) or "name#n" (the n-th of that name).
        static bool Matches(GameObject go, string part)
        {
            if (!go.activeSelf) return false;
            int hash = part.LastIndexOf('#');
            if (hash > 0 && go.name == part.Substring(0, hash) && int.TryParse(part.Substring(hash + 1), out int n))
                return Nth(go) == n;
            return go.name == part;
        }

        static Transform Walk(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            foreach (var child in t.children)
            {
                if (!Matches(child.gameObject, parts[i])) continue;
                var found = Walk(child, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }
    }
}
