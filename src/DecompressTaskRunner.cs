/*
 * Builds the state machine that drives one DecompressTask. The constructor links the task and a
 * fresh runner id both ways and creates init, active, error, finish, pause and stop states that
 * point back at this runner. It then registers the allowed transitions and the states, and last
 * registers the runner with ResourceManager under its id. Start does nothing; extraction begins in
 * the active state's DoEnter.
 */
using UnityEngine;



public class DecompressTaskRunner : ResTaskRunner
{

    public DecompressTaskRunner(DecompressTask task)
    {
        initFSM();
        this.task = task;
        this.id = new IdWorker().nextId();
        this.task.runnerid = this.id;

        DecompressTaskRunnerActiveState activestate = new DecompressTaskRunnerActiveState();
        DecompressTaskRunnerErrorState errorstate = new DecompressTaskRunnerErrorState();
        DecompressTaskRunnerFinishState finishstate = new DecompressTaskRunnerFinishState();
        ResTaskRunnerPauseState pausestate = new ResTaskRunnerPauseState();
        ResTaskRunnerStopState stopstate = new ResTaskRunnerStopState();


        ResTaskRunnerInitState initstate = new ResTaskRunnerInitState();
        initstate.target = this;
        errorstate.target = this;
        finishstate.target = this;
        pausestate.target = this;
        stopstate.target = this;
        activestate.target = this;

        // Each AddTransition passes the same ResHandlerTranID twice. The active state registers no
        // pause transition, and the stop state registers only autofinish.
        initstate.AddTransition(ResHandlerTranID.stop, ResHandlerTranID.stop);
        initstate.AddTransition(ResHandlerTranID.pause, ResHandlerTranID.pause);


        activestate.AddTransition(ResHandlerTranID.error, ResHandlerTranID.error);
        activestate.AddTransition(ResHandlerTranID.finish, ResHandlerTranID.finish);
        activestate.AddTransition(ResHandlerTranID.stop, ResHandlerTranID.stop);
        activestate.AddTransition(ResHandlerTranID.autofinish, ResHandlerTranID.autofinish);

        errorstate.AddTransition(ResHandlerTranID.stop, ResHandlerTranID.stop);
        errorstate.AddTransition(ResHandlerTranID.pause, ResHandlerTranID.pause);

        stopstate.AddTransition(ResHandlerTranID.autofinish, ResHandlerTranID.autofinish);

        pausestate.AddTransition(ResHandlerTranID.pause, ResHandlerTranID.pause);
        pausestate.AddTransition(ResHandlerTranID.stop, ResHandlerTranID.stop);

        finishstate.AddTransition(ResHandlerTranID.pause, ResHandlerTranID.pause);

        this.RegisterState(initstate,activestate,errorstate,finishstate,pausestate,stopstate);

        // This comes after every state is set up, so ResourceManager is handed a fully built
        // runner.
        Singleton<ResourceManager>.Instance.RegisterRunner(this.id, this);

    }

    public override void Start()
    {
    }
}
