/*
 * Download state of a SubAppMsgUI: shows the download overlay, polls progress into the bar and
 * switches state when the app's type changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SubAppUIDownState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIDownState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppUIStateID.Down;
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void DoEnter()
    {
        target.downmodel.show(false);
    }

    public override void DoBeforeLeaving()
    {
        target.downmodel.hide(false);
    }

    public override void Reason()
    {
        if (target.data.type == AppType.LOCAL)
        {
            // The local case sends message 15040 with the app data before switching; the other
            // cases only switch.
            target.SendMsg(new ObjectMessage(15040, target.data));
            target.ChangeState(SubAppUITranID.local);
        }
        else if (target.data.type == 1)
        {
            target.ChangeState(SubAppUITranID.cloud);
        }
        else if (target.data.type == AppType.DECOMPRESS)
        {
            target.ChangeState(SubAppUITranID.decompress);
        }
        else if (target.data.type == AppType.ERRPR)
        {
            target.ChangeState(SubAppUITranID.error);
        }
    }

    public override void Act()
    {
        // While the download is pending, no progress is queried.
        if (target.data.type == AppType.PENDINGDOWN)
        {
            return;
        }
        target.SendMsg(new EventMessage(QUAROVEL.MsgIDs.QUERY_ORDER_PROGRESS, delegate (object[] objs)
        {
            // The reply's second item is unboxed as float, so any other boxed type throws here.
            target.progressBar.fillAmount = (float)objs[1];
        }, new object[] {
            target.data.appid }));
    }
}
