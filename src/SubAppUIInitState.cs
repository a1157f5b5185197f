/*
 * Starting state of a SubAppMsgUI: it shows nothing, and on each Reason call it moves to the state
 * that matches the app's type.
 */
using UnityEngine;

/// <summary>
/// SubApp Init State
/// </summary>
public class SubAppUIInitState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIInitState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppUIStateID.Init;
    }

    /// <summary>
    /// Enter and leave do nothing, so this state leaves the UI as it finds it.
    /// </summary>
    public override void DoEnter()
    {

    }

    public override void DoBeforeLeaving()
    {

    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    public override void Reason()
    {
        // Until data is set, and for any type not listed below, the machine stays in Init.
        if (target.data != null)
        {
            switch (target.data.type)
            {
                case 1:
                    target.ChangeState(SubAppUITranID.cloud);
                    break;
                case AppType.PENDINGDOWN:
                    target.ChangeState(SubAppUITranID.download);
                    break;
                case AppType.LOCAL:
                    target.ChangeState(SubAppUITranID.local);
                    break;
                // Type 5 leads to the update state and type 1 to cloud; the other cases use
                // AppType constants.
                case 5:
                    target.ChangeState(SubAppUITranID.update);
                    break;
                case AppType.DECOMPRESS:
                    target.ChangeState(SubAppUITranID.decompress);
                    break;
                case AppType.ERRPR:
                    target.ChangeState(SubAppUITranID.error);
                    break;
            }
        }
    }

    public override void Act()
    {

    }
}
