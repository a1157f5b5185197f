/*
 * Update state of a SubAppMsgUI: listens for the delete message while active, sends it on a
 * 0.8-second press and returns to local or cloud depending on config and type.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubAppUIUpdateState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIUpdateState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppUIStateID.Update;
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        // Going back to local needs a loaded config without NET_UPDATE and a LOCAL type; with no
        // config yet, only type 1 moves on.
        if (target.resconfig != null && !target.resconfig.Tags.hasType(ResConfigTag.NET_UPDATE) && target.data.type == AppType.LOCAL)
        {
            target.ChangeState(SubAppUITranID.local);
        }
        else if (target.data.type == 1)
        {
            target.ChangeState(SubAppUITranID.cloud);
        }
    }

    public override void Act()
    {
        if (target.pressed && (Time.time - target.curtime) >= 0.8f)
        {
            target.SendMsg(new MessageBase(MessageConst.MSG_UI_DELSUBAPP));
        }
    }

    public override void DoEnter()
    {
        target.RegisterSelf(target, new ushort[] {
            MessageConst.MSG_UI_DELSUBAPP });
    }

    public override void DoBeforeLeaving()
    {
        target.UnRegisterSelf(target, new ushort[] {
            MessageConst.MSG_UI_DELSUBAPP
        });
    }
}
