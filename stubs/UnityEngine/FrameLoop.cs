// Stand-in for UnityEngine (Unity engine): the player loop that the start and the tests drive, and Time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly List<MonoBehaviour> pendingActivation = new List<MonoBehaviour>();
        internal static int batchDepth;
        internal static bool inEndPhase;
        static bool ticking;

        sealed class Timer
        {
            public MonoBehaviour owner;
            public string name;
            public float at, rate;
            public Action action;
            public bool cancelled;
        }

        // Raised once each Tick, before the behaviours' Update (e.g. the tween engine).
        public static event Action OnFrame;

        // 0: Time advances by the real time elapsed; above 0: each Tick advances exactly this much.
        public static float TimeStep { get; set; }

        // One frame: posted actions, scene loads, pending Start, OnFrame, Update, Invoke timers,
        // coroutines, LateUpdate, end-of-frame coroutines, deferred Destroy.
        public static void Tick()
        {
            if (ticking) throw new InvalidOperationException("FrameLoop.Tick called from inside a frame");
            ticking = true;
            try
            {
                Time.Advance();
                Input.NewFrame();
                int n = posted.Count;
                while (n-- > 0 && posted.TryDequeue(out var action)) Run(action);
                SceneManager.ProcessPending();
                RunStarts();
                var onFrame = OnFrame;
                if (onFrame != null)
                    foreach (Action a in onFrame.GetInvocationList()) Run(a);
                SendToAll("Update");
                RunTimers();
                Coroutines.RunPhase(false);
                SendToAll("LateUpdate");
                inEndPhase = true;
                Coroutines.RunPhase(true);
                inEndPhase = false;
                FlushDestroyed();
                behaviours.RemoveAll(b => b.destroyed);
            }
            finally
            {
                inEndPhase = false;
                ticking = false;
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Tick();
        }

        // Ticks until the condition holds (true) or the real-time timeout passes (false).
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                if (condition()) return true;
                if (clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Tick();
                Thread.Sleep(1);
            }
        }

        // Thread-safe: the action runs on the main thread at the start of the next Tick.
        public static void Post(Action a)
        {
            if (a != null) posted.Enqueue(a);
        }

        // Destroys every object and scene; clears coroutines, timers, posted actions and the clock.
        public static void Reset()
        {
            batchDepth = 0;
            pendingActivation.Clear();
            foreach (var root in new List<GameObject>(SceneManager.AllRoots())) Object.DestroyImmediate(root);
            foreach (var b in behaviours.ToArray()) Object.DestroyImmediate(b);
            behaviours.Clear();
            starts.Clear();
            timers.Clear();
            destroyQueue.Clear();
            while (posted.TryDequeue(out _)) { }
            Coroutines.Clear();
            SceneManager.ResetScenes();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            Time.ResetClock();
            Input.Clear();
            Screen.orientation = ScreenOrientation.Portrait;
            Application.quitRequested = false;
            Debug.unityLogger.logEnabled = true;
            AndroidJavaObject.Calls.Clear();
        }

        static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Register(MonoBehaviour mb) => behaviours.Add(mb);

        internal static void QueueStart(MonoBehaviour mb) => starts.Add(mb);

        static void RunStarts()
        {
            var batch = starts.ToArray();
            starts.Clear();
            foreach (var mb in batch)
            {
                mb.startQueued = false;
                if (mb.destroyed || mb.started || !mb.enableDone) continue;
                mb.started = true;
                if (Messages.Send(mb, "Start") is System.Collections.IEnumerator routine && mb.ActiveAndEnabled)
                    mb.StartCoroutine(routine);
            }
        }

        static void SendToAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enableDone && !mb.destroyed) Messages.Send(mb, message);
        }

        // Scene builds and Instantiate: Awake/OnEnable wait until every object of the batch exists.
        internal static void BeginBatch() => batchDepth++;

        internal static void EndBatch()
        {
            if (--batchDepth > 0) return;
            batchDepth = 0;
            var list = pendingActivation.ToArray();
            pendingActivation.Clear();
            foreach (var mb in list) mb.Activate();
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) o.DestroyNow();
            }
        }

        internal static void AddTimer(MonoBehaviour owner, string name, float at, float rate, Action action)
        {
            timers.Add(new Timer { owner = owner, name = name, at = at, rate = rate, action = action });
        }

        // name null: every timer of the owner.
        internal static void CancelTimers(MonoBehaviour owner, string name)
        {
            foreach (var t in timers)
                if (ReferenceEquals(t.owner, owner) && (name == null || t.name == name)) t.cancelled = true;
        }

        static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (t.cancelled) continue;
                if (t.owner != null && t.owner.destroyed) { t.cancelled = true; continue; }
                if (Time.time < t.at) continue;
                if (t.owner != null && (t.owner.go == null || !t.owner.go.IsLive)) continue;
                if (t.rate > 0) t.at += t.rate;
                else t.cancelled = true;
                Run(t.action);
            }
            timers.RemoveAll(t => t.cancelled);
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastTick;
        static float scaledTime, unscaledTime, delta, unscaledDelta;
        static int frames;

        // Scaled game time at the start of the current frame; frozen while timeScale is 0.
        public static float time => scaledTime;
        public static float deltaTime => delta;
        public static float unscaledDeltaTime => unscaledDelta;
        /// <summary>
        /// Any value is stored as given, so a negative scale makes Time.time run backwards; Unity
        /// refuses values outside 0 to 100 and logs an error instead.
        /// </summary>
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Counts from when Time's clock was first created and is not reset by ResetClock, whereas
        /// Unity's realtimeSinceStartup counts from the start of the game.
        /// </summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static int frameCount => frames;

        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            float step = FrameLoop.TimeStep > 0 ? FrameLoop.TimeStep : (float)Math.Min(now - lastTick, 1.0 / 3);
            lastTick = now;
            unscaledDelta = step;
            delta = step * timeScale;
            scaledTime += delta;
            unscaledTime += step;
            frames++;
        }

        internal static void ResetClock()
        {
            lastTick = clock.Elapsed.TotalSeconds;
            scaledTime = unscaledTime = delta = unscaledDelta = 0;
            frames = 0;
            timeScale = 1;
        }
    }
}
