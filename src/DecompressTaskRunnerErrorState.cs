/*
 * Reports a failed decompression: on entering the error state it sends RES_HANDLE_ERROR with the
 * task to ResourceManager, then runs the base entry logic.
 */
using UnityEngine;

public class DecompressTaskRunnerErrorState : ResTaskRunnerErrorState
{
    public DecompressTaskRunnerErrorState()
    {
        this.stateID = ResHandlerStateID.errorstate;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    public override void DoEnter()
    {
        ObjectMessage msg = new ObjectMessage(QUAROVEL.MsgIDs.RES_HANDLE_ERROR, target.task);
        Singleton<ResourceManager>.Instance.SendMsg(msg);

        base.DoEnter();
    }
}
