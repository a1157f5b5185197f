using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the scene controllers: registers their scene messages and runs their state machine.
/// </summary>
public class SceneControllerBase : MonobehaviorListener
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

    public ushort[] msgids;
    public SceneBean curScene;
    // exists before Start, so messages that arrive earlier find no states and are ignored
    protected FSMSystem fsm = new FSMSystem();

    public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = (this.msgids ?? new ushort[0]).Union(msgids).ToArray();
        MessageCenter.Instance.RegisterMessage(listener, msgids);
    }

    public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = (this.msgids ?? new ushort[0]).Except(msgids).ToArray();
        MessageCenter.Instance.UnRegisterMessage(listener, msgids);
    }

    public void SendMsg(MessageBase msg)
    {
        MessageCenter.Instance.SendMsg(msg);
    }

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

    void OnDestroy()
    {
        if (msgids != null)
        {
            UnRegisterSelf(this, msgids);
        }
    }
}
