// Stand-in for UnityEngine (Unity engine): Behaviour, MonoBehaviour and the dispatch of Unity messages.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        // A disabled behaviour gets no Update; OnEnable/OnDisable follow the change.
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                (this as MonoBehaviour)?.EnabledChanged();
            }
        }

        internal bool ActiveAndEnabled => enabledFlag && !destroyed && go != null && go.IsLive;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableDone, started, startQueued;

        // The object became active (or the component was added to an active one): Awake once,
        // then OnEnable if enabled, and Start queued for the next frame.
        internal void Activate()
        {
            if (destroyed || go == null || !go.IsLive) return;
            if (FrameLoop.batchDepth > 0)
            {
                FrameLoop.pendingActivation.Add(this);
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
                if (destroyed || !go.IsLive) return;
            }
            if (enabledFlag && !enableDone)
            {
                enableDone = true;
                Messages.Send(this, "OnEnable");
                if (!started && !startQueued)
                {
                    startQueued = true;
                    FrameLoop.QueueStart(this);
                }
            }
        }

        // The object became inactive: OnDisable, and its coroutines stop.
        internal void Deactivate()
        {
            if (enableDone)
            {
                enableDone = false;
                Messages.Send(this, "OnDisable");
            }
            Coroutines.StopAll(this);
        }

        internal void EnabledChanged()
        {
            if (enabledFlag) Activate();
            else if (enableDone)
            {
                enableDone = false;
                Messages.Send(this, "OnDisable");
            }
        }

        internal override void Teardown()
        {
            Deactivate();
            if (awoken) Messages.Send(this, "OnDestroy");
            FrameLoop.CancelTimers(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (destroyed || (go != null && !go.IsLive))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(GetType(), methodName, 0, typeof(object));
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)Messages.Call(this, m, null);
            if (routine == null) return null;
            var co = StartCoroutine(routine);
            if (co != null) co.methodName = methodName;
            return co;
        }

        // Stops the coroutine started with this very enumerator (a fresh enumerator stops nothing).
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => ReferenceEquals(c.root, routine));
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => ReferenceEquals(c, routine));
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.methodName == methodName);

        public void Invoke(string methodName, float time) => Schedule(methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // This stub throws ArgumentException here, where Unity throws UnityException with the
            // same message.
            if (repeatRate <= 0.00001f) throw new ArgumentException("Invoke repeat rate has to be larger than 0.00001F");
            Schedule(methodName, time, repeatRate);
        }

        void Schedule(string methodName, float time, float rate)
        {
            FrameLoop.AddTimer(this, methodName, Time.time + Math.Max(0, time), rate, () =>
            {
                var m = Messages.Find(GetType(), methodName, 0, typeof(object));
                if (m == null) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                else Messages.Call(this, m, null);
            });
        }

        public void CancelInvoke() => FrameLoop.CancelTimers(this, null);
        public void CancelInvoke(string methodName) => FrameLoop.CancelTimers(this, methodName ?? "");
    }

    // Finds Unity messages by name on the type and its bases (non-public included, most derived first,
    // so only the most derived declaration runs) and calls them, logging what they throw.
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, int, Type), MethodInfo> cache = new ConcurrentDictionary<(Type, string, int, Type), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int paramCount, Type stopAt)
        {
            return cache.GetOrAdd((type, name, paramCount, stopAt), key =>
            {
                for (Type t = key.Item1; t != null && t != key.Item4; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.IsGenericMethodDefinition) return m;
                return null;
            });
        }

        internal static object Send(MonoBehaviour mb, string message)
        {
            var m = Find(mb.GetType(), message, 0, typeof(MonoBehaviour));
            return m == null ? null : Call(mb, m, null);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
