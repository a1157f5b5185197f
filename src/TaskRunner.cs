/*
 * Drives a task chain through a finite state machine. TaskRunnerFactory picks the runner type from
 * the head task's type. For each download task in the chain that has no retry count yet, it sets
 * one. For the three download kinds, the factory builds one state object per phase and points each
 * at the runner. It then wires the shared transition table and registers the runner with
 * DownloadManager under a fresh id. After that, the runner advances only when something calls its
 * Update.
 */
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Runs one task (and the tasks chained after it) through a state machine.
/// </summary>
public abstract class TaskRunner
{
    /// <summary>
    /// Set by the factory from a fresh IdWorker and copied into the task's runnerid. It is also the
    /// key under which DownloadManager holds the runner.
    /// </summary>
    public long id;
    protected FSMSystem fsm;

    /// <summary>
    /// Replaces any existing machine, so calling it after states were registered drops them. The
    /// factory calls it just before RegisterState.
    /// </summary>
    public void initFSM()
    {
        fsm = new FSMSystem();
    }

    /// <summary>
    /// The first state passed becomes current.
    /// </summary>
    public void RegisterState(params FSMStateBase[] states)
    {
        // Lazy creation lets RegisterState work even when initFSM was never called.
        if (fsm == null)
            initFSM();
        fsm.AddState(states);
    }

    /// <summary>
    /// Needs a machine to exist first (RegisterState or initFSM), because fsm is not created here.
    /// </summary>
    public void ChangeState(ushort tranID)
    {
        fsm.PerformTransition(tranID);
    }

    public virtual void Update()
    {
        // Until states are registered, Update does nothing.
        if (fsm == null || fsm.CurrentState == null)
            return;
        // Reason runs before Act. CurrentState is read again for Act, so if Reason changed the
        // current state, the new state's Act runs in this same tick.
        fsm.CurrentState.Reason();
        fsm.CurrentState.Act();
    }
}

/// <summary>
/// A runner kept and ticked by the DownloadManager.
/// </summary>
public abstract class DownTaskRunner : TaskRunner
{
}

/// <summary>
/// Builds the runner for the head task of a chain and registers it with its manager.
/// </summary>
public static class TaskRunnerFactory
{
    public const ushort DOWNLOAD_RETRIES = 2;

    public static TaskRunner Create(TaskBase task)
    {
        // A null task only logs an error; the caller gets no runner.
        if (task == null)
        {
            Debug.LogError("TaskRunnerFactory task = null");
            return null;
        }
        // autoresettime is set nowhere else: each download task of the chain gets the default
        // number of retries before its runner reports the error.
        for (TaskBase t = task; t != null; t = t.next)
        {
            // Only tasks that are DownResTask get a count, and a non-zero count already set is
            // kept. In a chain of an HttpDownTask followed by a DecompressTask, only the first
            // gets 2, and only if it is a DownResTask.
            DownResTask down = t as DownResTask;
            if (down != null && down.autoresettime == 0)
                down.autoresettime = DOWNLOAD_RETRIES;
        }
        // Only the head task's type chooses the runner; tasks chained after it never pick a runner
        // of their own.
        switch (task.type)
        {
            // The decompress and WWW load runners come straight from their constructors. This
            // method neither wires a transition table for them nor registers them with
            // DownloadManager.
            case TaskType.DecompressTask:
                return new DecompressTaskRunner(task as DecompressTask);
            case TaskType.WWWLoadTask:
                return new WWWLoadTaskRunner(task as WWWLoadTask);
            case TaskType.HttpDownTask:
                return CreateHttpRunner(task as HttpDownTask);
            case TaskType.StreamDataTask:
                return CreateStreamDataRunner(task as StreamDataTask);
            case TaskType.WWWDownTask:
                return CreateWWWDownRunner(task as WWWDownTask);
            default:
                // An unknown type returns null, but retry counts on the chain were already set
                // above.
                Debug.LogError("No runner for task type " + task.type);
                return null;
        }
    }

    static HttpDownTaskRunner CreateHttpRunner(HttpDownTask task)
    {
        HttpDownTaskRunner runner = new HttpDownTaskRunner();
        runner.task = task;
        runner.id = new IdWorker().nextId();
        task.runnerid = runner.id;
        // Starts empty for the requests of a ranged download.
        runner.rangeRequests = new List<HTTPRequest>();

        HttpRunnerInitState init = new HttpRunnerInitState();
        HttpRunnerActiveState active = new HttpRunnerActiveState();
        HttpRunnerPauseState pause = new HttpRunnerPauseState();
        HttpRunnerStopState stop = new HttpRunnerStopState();
        HttpRunnerSaveState save = new HttpRunnerSaveState();
        HttpRunnerFinishState finish = new HttpRunnerFinishState();
        HttpRunnerErrorState error = new HttpRunnerErrorState();
        // Every state must point at the runner before the machine runs.
        init.target = runner; active.target = runner; pause.target = runner; stop.target = runner;
        save.target = runner; finish.target = runner; error.target = runner;

        // Transitions are added to the state objects before registration. Each call passes the
        // same DownloaderTranID value as both transition and target state.
        AddDownTransitions(init, active, pause, stop, save, finish, error);
        runner.initFSM();
        // init is passed first so that it becomes the current state.
        runner.RegisterState(init, active, pause, stop, save, finish, error);
        // Registration comes last, so the manager never holds a runner whose machine is still
        // being built.
        Singleton<DownloadManager>.Instance.RegisterDownloader(runner.id, runner);
        return runner;
    }

    static StreamDataHttpRunner CreateStreamDataRunner(StreamDataTask task)
    {
        StreamDataHttpRunner runner = new StreamDataHttpRunner();
        runner.task = task;
        runner.id = new IdWorker().nextId();
        task.runnerid = runner.id;

        StreamDataHttpRunnerInitState init = new StreamDataHttpRunnerInitState();
        StreamDataHttpRunnerActiveState active = new StreamDataHttpRunnerActiveState();
        StreamDataHttpRunnerPauseState pause = new StreamDataHttpRunnerPauseState();
        StreamDataHttpRunnerStopState stop = new StreamDataHttpRunnerStopState();
        StreamDataHttpRunnerFinishState finish = new StreamDataHttpRunnerFinishState();
        StreamDataHttpRunnerErrorState error = new StreamDataHttpRunnerErrorState();
        init.target = runner; active.target = runner; pause.target = runner; stop.target = runner;
        finish.target = runner; error.target = runner;

        // Stream data has no save state.
        AddDownTransitions(init, active, pause, stop, null, finish, error);
        runner.initFSM();
        runner.RegisterState(init, active, pause, stop, finish, error);
        Singleton<DownloadManager>.Instance.RegisterDownloader(runner.id, runner);
        return runner;
    }

    static WWWDownTaskRunner CreateWWWDownRunner(WWWDownTask task)
    {
        WWWDownTaskRunner runner = new WWWDownTaskRunner();
        runner.task = task;
        runner.id = new IdWorker().nextId();
        task.runnerid = runner.id;

        WWWDownRunnerInitState init = new WWWDownRunnerInitState();
        WWWDownRunnerActiveState active = new WWWDownRunnerActiveState();
        WWWDownRunnerPauseState pause = new WWWDownRunnerPauseState();
        WWWDownRunnerStopState stop = new WWWDownRunnerStopState();
        WWWDownRunnerSaveState save = new WWWDownRunnerSaveState();
        WWWDownRunnerFinishState finish = new WWWDownRunnerFinishState();
        WWWDownRunnerErrorState error = new WWWDownRunnerErrorState();
        init.target = runner; active.target = runner; pause.target = runner; stop.target = runner;
        save.target = runner; finish.target = runner; error.target = runner;

        AddDownTransitions(init, active, pause, stop, save, finish, error);
        runner.initFSM();
        runner.RegisterState(init, active, pause, stop, save, finish, error);
        Singleton<DownloadManager>.Instance.RegisterDownloader(runner.id, runner);
        return runner;
    }

    /// <summary>
    /// The same table for the three download runners (save may be null).
    /// </summary>
    static void AddDownTransitions(FSMStateBase init, FSMStateBase active, FSMStateBase pause, FSMStateBase stop,
        FSMStateBase save, FSMStateBase finish, FSMStateBase error)
    {
        // From init, the runner can only start, pause or stop. It cannot reach error or finish
        // directly.
        init.AddTransition(DownloaderTranID.download, DownloaderTranID.download);
        init.AddTransition(DownloaderTranID.pause, DownloaderTranID.pause);
        init.AddTransition(DownloaderTranID.stop, DownloaderTranID.stop);

        if (save != null)
            active.AddTransition(DownloaderTranID.save, DownloaderTranID.save);
        active.AddTransition(DownloaderTranID.error, DownloaderTranID.error);
        active.AddTransition(DownloaderTranID.pause, DownloaderTranID.pause);
        active.AddTransition(DownloaderTranID.stop, DownloaderTranID.stop);
        // Active has four exits here, or five with a save state: save, error, pause, stop and
        // downfinish.
        active.AddTransition(DownloaderTranID.downfinish, DownloaderTranID.downfinish);

        if (save != null)
        {
            save.AddTransition(DownloaderTranID.downfinish, DownloaderTranID.downfinish);
            // download: the next range of a ranged download; error: a file that could not be written.
            save.AddTransition(DownloaderTranID.download, DownloaderTranID.download);
            save.AddTransition(DownloaderTranID.error, DownloaderTranID.error);
        }

        // download: a retry; downfinish: a cached copy served after the retries.
        error.AddTransition(DownloaderTranID.download, DownloaderTranID.download);
        // Error can stop, pause, retry (download) or finish.
        error.AddTransition(DownloaderTranID.stop, DownloaderTranID.stop);
        error.AddTransition(DownloaderTranID.pause, DownloaderTranID.pause);
        error.AddTransition(DownloaderTranID.downfinish, DownloaderTranID.downfinish);

        // A paused runner resumes through download or ends through stop.
        pause.AddTransition(DownloaderTranID.download, DownloaderTranID.download);
        pause.AddTransition(DownloaderTranID.stop, DownloaderTranID.stop);

        // A stopped runner has only one exit, into the finish state.
        stop.AddTransition(DownloaderTranID.downfinish, DownloaderTranID.downfinish);

        // A chained task reuses the runner.
        finish.AddTransition(DownloaderTranID.download, DownloaderTranID.download);
    }
}
