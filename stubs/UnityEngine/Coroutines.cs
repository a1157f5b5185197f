// Stand-in for UnityEngine (Unity engine): coroutines and the yield instructions they accept.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal bool waitInEndPhase;
        internal float resumeAt;
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // There is no physics step: it waits one frame.
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    // Real time: it ends while timeScale is 0.
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        /// <summary>
        /// The end time is fixed when the object is made, so an instance kept and yielded again
        /// does not wait again; Unity's WaitForSecondsRealtime starts counting when the wait first
        /// begins and resets once it ends, so an instance can be reused there.
        /// </summary>
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    // The scheduler. A yielded IEnumerator (CustomYieldInstruction, an HTTP request...) runs as a
    // nested routine on the same stack; other values decide when the routine is stepped again.
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                co.waitInEndPhase = FrameLoop.inEndPhase;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        // A routine that waits for this one goes on in the same frame.
        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (var waiter in running.ToArray())
                if (!waiter.done && ReferenceEquals(waiter.wait, co) && !FrameLoop.inEndPhase && OwnerAlive(waiter)) Step(waiter);
        }

        static bool OwnerAlive(Coroutine co)
        {
            var owner = co.owner;
            return owner == null || (!owner.destroyed && (owner.go == null || owner.go.IsLive));
        }

        static bool Ready(Coroutine co, bool endPhase)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame _:
                    return endPhase && (!co.waitInEndPhase || Time.frameCount > co.waitFrame);
                case WaitForSeconds _:
                    return !endPhase && Time.frameCount > co.waitFrame && Time.time >= co.resumeAt;
                case AsyncOperation op:
                    return !endPhase && op.isDone;
                case Coroutine other:
                    return !endPhase && other.done;
                default:
                    return !endPhase && Time.frameCount > co.waitFrame;
            }
        }

        // Steps every routine whose wait is over; endPhase is the end-of-frame pass.
        internal static void RunPhase(bool endPhase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (!OwnerAlive(co))
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, endPhase)) Step(co);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in running)
                if (ReferenceEquals(co.owner, owner) && match(co)) co.done = true;
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        internal static void Clear()
        {
            foreach (var co in running) co.done = true;
            running.Clear();
        }
    }
}
