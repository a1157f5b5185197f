using UnityEngine;

/// <summary>
/// Base of the scene controllers: registers their scene messages and runs their state machine.
/// </summary>
public class SceneControllerBase : MessageCenterListener
{
    // state ids, equal to the SceneTranID values that lead to them
    public enum SceneState
    {
        Init = 201,
        Change = 202,
        Exit = 203,
        Pause = 204,
        Active = 206,
    }

    public SceneBean curScene;
    // exists before Start, so messages that arrive earlier find no states and are ignored
    protected FSMSystem fsm = new FSMSystem();

    // work to finish before the controller registers; none by default
    protected virtual void preload()
    {
    }

    protected void initFSM()
    {
        fsm = new FSMSystem();
    }

    public void RegisterState(params FSMStateBase[] states)
    {
        fsm.AddState(states);
    }

    public void ChangeState(SceneTranID tranID)
    {
        fsm.PerformTransition((ushort)tranID);
    }

    /// <summary>
    /// Lets the canvases fit the current orientation (CanvasUIBehaviour handles 15025).
    /// </summary>
    public void FitUIScreenOrientation()
    {
        SendMsg(new MessageBase(15025));
    }

    void Update()
    {
        if (fsm.CurrentState != null)
        {
            fsm.CurrentState.Reason();
            fsm.CurrentState.Act();
        }
    }
}
