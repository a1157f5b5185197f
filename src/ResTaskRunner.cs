using System.IO;
using UnityEngine;

/// <summary>
/// A runner kept by the ResourceManager (decompress, WWW load). Its states share the ids of
/// ResHandlerStateID; start, pause and stop come from ResourceController.
/// </summary>
public abstract class ResTaskRunner : TaskRunner
{
    public ResTask task;

    public virtual void Start()
    {
    }
}

/// <summary>
/// Waits for start (ResourceController.StartTask), pause or stop.
/// </summary>
public class ResTaskRunnerInitState : FSMStateBase
{
    public ResTaskRunner target;

    public ResTaskRunnerInitState()
    {
        stateID = ResHandlerStateID.initstate;
        AddTransition(ResHandlerTranID.start, ResHandlerTranID.start);
    }

    public override void Act() { }
    public override void Reason() { }
    public override void DoEnter() { }
}

public abstract class ResTaskRunnerActiveState : FSMStateBase
{
    public ResTaskRunner target;

    public ResTaskRunnerActiveState()
    {
        stateID = ResHandlerStateID.activestate;
    }
}

/// <summary>
/// Paused; start resumes.
/// </summary>
public class ResTaskRunnerPauseState : FSMStateBase
{
    public ResTaskRunner target;

    public ResTaskRunnerPauseState()
    {
        stateID = ResHandlerStateID.pausestate;
        AddTransition(ResHandlerTranID.start, ResHandlerTranID.start);
    }

    public override void Act() { }
    public override void Reason() { }
    public override void DoEnter()
    {
        Debug.Log("ResTaskRunner pause " + target.id);
    }
}

/// <summary>
/// Stop goes straight on to the finish state, which sees an unsuccessful task.
/// </summary>
public class ResTaskRunnerStopState : FSMStateBase
{
    public ResTaskRunner target;

    public ResTaskRunnerStopState()
    {
        stateID = ResHandlerStateID.stopstate;
    }

    public override void Act() { }
    public override void Reason() { }
    public override void DoEnter()
    {
        target.ChangeState(ResHandlerTranID.autofinish);
    }
}

/// <summary>
/// Logs only; the runner stays registered so stop and pause still reach it.
/// </summary>
public class ResTaskRunnerErrorState : FSMStateBase
{
    public ResTaskRunner target;

    public ResTaskRunnerErrorState()
    {
        stateID = ResHandlerStateID.errorstate;
    }

    public override void Act() { }
    public override void Reason() { }
    public override void DoEnter()
    {
        Debug.LogWarning("ResTaskRunner error " + (target.task == null ? string.Empty : target.task.CreatorID));
    }
}

/// <summary>
/// A successful task is reported with 6007 (ResourceTaskCtrl hands it to its order controller);
/// a chained task then reuses this runner, otherwise the runner is unregistered.
/// </summary>
public class ResTaskRunnerFinishState : FSMStateBase
{
    public ResTaskRunner target;

    public ResTaskRunnerFinishState()
    {
        stateID = ResHandlerStateID.finishstate;
        AddTransition(ResHandlerTranID.start, ResHandlerTranID.start);
    }

    public override void Act() { }
    public override void Reason() { }
    public override void DoEnter()
    {
        ResTask tasktmp = target.task;
        if (tasktmp != null && tasktmp.successful)
        {
            // Read before 6007: the order controller's UnRegisterTask clears next.
            ResTask next = tasktmp.next as ResTask;
            Singleton<ResourceManager>.Instance.SendMsg(new ObjectMessage(6007, tasktmp));
            if (next != null)
            {
                target.task = next;
                next.runnerid = target.id;
                target.ChangeState(ResHandlerTranID.start);
                return;
            }
        }
        Singleton<ResourceManager>.Instance.UnRegisterRunner(target.id);
    }
}

public class DecompressTaskRunnerFinishState : ResTaskRunnerFinishState
{
}

/// <summary>
/// Reads a file or URL through WWW (WWWLoadTask) into task.data.
/// </summary>
public class WWWLoadTaskRunner : ResTaskRunner
{
    public WWW www;

    public WWWLoadTaskRunner(WWWLoadTask task)
    {
        initFSM();
        this.task = task;
        this.id = new IdWorker().nextId();
        this.task.runnerid = this.id;

        ResTaskRunnerInitState initstate = new ResTaskRunnerInitState();
        WWWLoadTaskRunnerActiveState activestate = new WWWLoadTaskRunnerActiveState();
        WWWLoadTaskRunnerErrorState errorstate = new WWWLoadTaskRunnerErrorState();
        ResTaskRunnerFinishState finishstate = new ResTaskRunnerFinishState();
        ResTaskRunnerPauseState pausestate = new ResTaskRunnerPauseState();
        ResTaskRunnerStopState stopstate = new ResTaskRunnerStopState();
        initstate.target = this;
        activestate.target = this;
        errorstate.target = this;
        finishstate.target = this;
        pausestate.target = this;
        stopstate.target = this;

        initstate.AddTransition(ResHandlerTranID.stop, ResHandlerTranID.stop);
        initstate.AddTransition(ResHandlerTranID.pause, ResHandlerTranID.pause);

        activestate.AddTransition(ResHandlerTranID.error, ResHandlerTranID.error);
        activestate.AddTransition(ResHandlerTranID.finish, ResHandlerTranID.finish);
        activestate.AddTransition(ResHandlerTranID.stop, ResHandlerTranID.stop);
        activestate.AddTransition(ResHandlerTranID.pause, ResHandlerTranID.pause);

        errorstate.AddTransition(ResHandlerTranID.stop, ResHandlerTranID.stop);
        errorstate.AddTransition(ResHandlerTranID.pause, ResHandlerTranID.pause);

        pausestate.AddTransition(ResHandlerTranID.stop, ResHandlerTranID.stop);

        stopstate.AddTransition(ResHandlerTranID.autofinish, ResHandlerTranID.autofinish);

        finishstate.AddTransition(ResHandlerTranID.pause, ResHandlerTranID.pause);

        RegisterState(initstate, activestate, errorstate, finishstate, pausestate, stopstate);

        Singleton<ResourceManager>.Instance.RegisterRunner(this.id, this);
    }
}

/// <summary>
/// Starts the WWW and polls it once a frame through ThreadsHelper (the ResourceManager does not
/// tick its runners).
/// </summary>
public class WWWLoadTaskRunnerActiveState : ResTaskRunnerActiveState
{
    bool running;

    public override void Act() { }
    public override void Reason() { }

    public override void DoEnter()
    {
        WWWLoadTask tasktmp = target.task as WWWLoadTask;
        WWWLoadTaskRunner runner = target as WWWLoadTaskRunner;
        string url = tasktmp.path;
        // Plain rooted paths need the file scheme for WWW.
        if (!string.IsNullOrEmpty(url) && !url.Contains("://") && Path.IsPathRooted(url))
        {
            url = "file://" + url;
        }
        Debug.Log("WWWLoad " + url);
        WWW www = new WWW(url);
        runner.www = www;
        running = true;
        poll(www);
    }

    public override void DoBeforeLeaving()
    {
        running = false;
    }

    void poll(WWW www)
    {
        ThreadsHelper.QueueOnMainThread(() => { check(www); }, 0);
    }

    void check(WWW www)
    {
        WWWLoadTaskRunner runner = target as WWWLoadTaskRunner;
        // Left this state (pause, stop) or restarted with another WWW: drop this one.
        if (!running || runner.www != www)
        {
            www.Dispose();
            return;
        }
        WWWLoadTask tasktmp = target.task as WWWLoadTask;
        if (tasktmp.onupdate != null)
        {
            tasktmp.onupdate(www, tasktmp.tag);
        }
        if (!www.isDone)
        {
            poll(www);
            return;
        }
        runner.www = null;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("WWWLoad error " + tasktmp.path + " " + www.error);
            tasktmp.successful = false;
            www.Dispose();
            target.ChangeState(ResHandlerTranID.error);
            return;
        }
        tasktmp.data = www.bytes;
        tasktmp.progress = 1;
        tasktmp.successful = true;
        if (tasktmp.onfinish != null)
        {
            tasktmp.onfinish(www, tasktmp.tag);
        }
        www.Dispose();
        target.ChangeState(ResHandlerTranID.finish);
    }
}

/// <summary>
/// Reports the failed load with 6005 (ResourceTaskCtrl throws it to the error center).
/// </summary>
public class WWWLoadTaskRunnerErrorState : ResTaskRunnerErrorState
{
    public override void DoEnter()
    {
        Singleton<ResourceManager>.Instance.SendMsg(new ObjectMessage(QUAROVEL.MsgIDs.RES_HANDLE_ERROR, target.task));
        base.DoEnter();
    }
}
