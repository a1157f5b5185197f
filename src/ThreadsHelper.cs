/***
 * 使用委托来处理异步线程任务
 * ***/
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class ThreadsHelper
{
    /// <summary>
    /// A main-thread callback and the Time.time from which it may run. A time of 0 makes it due on
    /// the next Update, since Time.time is never negative.
    /// </summary>
    public struct ThreadTask
    {
        public float time;
        public Action _onfinish;
        public ThreadTask(float time,Action onfinish)
        {
            this.time = time;
            this._onfinish = onfinish;
        }
    }
    /// <summary>
    /// Threads by name. Entries are only added, never removed, so a name keeps pointing at the
    /// first thread started under it.
    /// </summary>
    private static Dictionary<string, Thread> threadGroup = new Dictionary<string, Thread>();
    /// <summary>
    /// Count of running threads started here. It is raised before Start and lowered in each
    /// thread's finally, and kept at no more than maxThreads (8).
    /// </summary>
    private static int numThreads = 0;
    private static int maxThreads = 8;

    /// <summary>
    /// Pending callbacks, guarded by locking the list itself. curtask is the scratch list that
    /// Update moves due tasks into.
    /// </summary>
    private static List<ThreadTask> taskfinish = new List<ThreadTask>();
    private static List<ThreadTask> curtask = new List<ThreadTask>();
    // Time.time as of the main loop's last Update, since the engine's time can't be read off the
    // main thread.
    private static float now = 0;
    /// <summary>
    /// Runs action(param) on a new thread. The caller sleeps in 1 ms steps, holding the threadGroup
    /// lock, until fewer than 8 threads run. With isjoin it also waits for the thread to end while
    /// still holding the lock, so other StartThread callers wait too.
    /// </summary>
    public static void StartThread(string threadname, Action<object> action, object param, bool isjoin = false)
    {
        lock (threadGroup)
        {
            while (numThreads >= maxThreads)
            {
                Thread.Sleep(1);
            }
            Interlocked.Increment(ref numThreads);
            Thread thread = new Thread((obj) =>
            {
                try
                {
                    action(obj);
                }
                finally
                {
                    // In finally so that a throwing action still frees its slot.
                    Interlocked.Decrement(ref numThreads);
                }
            });
            if (!threadGroup.ContainsKey(threadname))
            {
                threadGroup.Add(threadname, thread);
            }
            thread.Start(param);
            if (isjoin)
            {
                thread.Join();
            }
        }
    }
    /// <summary>
    /// Same as the other overload, for an action without a parameter.
    /// </summary>
    public static void StartThread(string threadname,Action action, bool isjoin= false)
    {
        lock(threadGroup)
        {
            while (numThreads >= maxThreads)
            {
                Thread.Sleep(1);
            }
            Interlocked.Increment(ref numThreads);
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    Interlocked.Decrement(ref numThreads);
                }
            });
            if (!threadGroup.ContainsKey(threadname))
            {
                threadGroup.Add(threadname, thread);
            }
            thread.Start();
            if (isjoin)
            {
                thread.Join();
            }
        }
      
    }
    public static void JoinThread(string name)
    {
        // Throws KeyNotFoundException for a name that was never started.
        threadGroup[name].Join();
    }
    public static void DestroyThread(string threadname)
    {
        if (threadGroup.ContainsKey(threadname))
        {
            // On the iPhone player the thread is left running.
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return;
            }
            if (threadGroup[threadname].IsAlive)
            {
                try
                {
                    Thread thread = threadGroup[threadname];
                    thread.Abort();
                }
                catch (ThreadAbortException e)
                {
                    Debug.Log("threadAbortExcepiton = " + e.Message);
                }
                catch (PlatformNotSupportedException)
                {
                    // this runtime cannot abort a thread: it runs to its end
                }
            }
        }
    }
    /// <summary>
    /// Callable from worker threads: it touches only taskfinish, under its lock.
    /// </summary>
    public static void QueueOnMainThread(Action action, float time = 0)
    {
        lock (taskfinish)
        {
            // Zero means due on the next Update; otherwise the delay becomes an absolute time:
            // delay 2 at a last Update's Time.time of 10 is due at 12.
            if (time != 0)
            {
                time = now + time;
            }
            ThreadTask task = new ThreadTask(time, action);
              taskfinish.Add(task);
        }
        
    }
    /// <summary>
    /// Must be called once per frame from the main thread, since ThreadsHelper is not a
    /// MonoBehaviour. Due tasks are moved out under the lock and run after it is released, so
    /// worker threads queuing work are not blocked by a slow callback.
    /// </summary>
    public static void Update()
    {
        now = Time.time;
        lock (taskfinish)
        {
            if(taskfinish.Count==0)
            {
                return;
            }
            curtask.Clear();
            // Example: a task due at 12 stays queued when Time.time is 11.9, and runs on the first
            // Update at 12 or later.
            curtask.AddRange(taskfinish.Where((d) => { return d.time <=Time.time; }));
            for(int i = 0; i < curtask.Count; i++)
            {
                taskfinish.Remove(curtask[i]);
            }
          
        }
        for(int i=0;i<curtask.Count;i++)
        {
            curtask[i]._onfinish();
        }
    }
    void OnDisable()
    {
        foreach (Thread thread in threadGroup.Values)
        {
            if (thread.IsAlive)
            {
                thread.Abort();
            }

        }
    }
    void Destory()
    {
        foreach (Thread thread in threadGroup.Values)
        {
            if (thread.IsAlive)
            {
                thread.Abort();
            }
        }
    }
}
