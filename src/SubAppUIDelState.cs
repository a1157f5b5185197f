/*
 * Delete-mode state of a SubAppMsgUI state machine. Entering shows the delete overlay, strips the
 * button's click handlers and listens for the local-and-save message. Leaving undoes that and
 * rewires the click to send that message and then open the sub-app.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SubAppUIDelState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIDelState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppUIStateID.Del;
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void DoEnter()
    {
        target.delmodel.show(true);
        // Clearing here means that, after the next exit, the handler added on leaving is the only
        // one, as long as enter and leave alternate.
        target.button.onClick.RemoveAllListeners();
        target.RegisterSelf(target, new ushort[] { MessageConst.MSG_UI_CHANGESTATE_LOCAL_AND_SAVEDATA });
    }

    public override void DoBeforeLeaving()
    {
        target.UnRegisterSelf(target, new ushort[] { MessageConst.MSG_UI_CHANGESTATE_LOCAL_AND_SAVEDATA });
        target.delmodel.hide(true);
        target.button.onClick.AddListener(delegate ()
        {
            target.SendMsg(new MessageBase(MessageConst.MSG_UI_CHANGESTATE_LOCAL_AND_SAVEDATA));
            target.SendMsg(new ObjectMessage(MessageConst.MSG_UI_OPEN_SUBAPP, target.data));
        });
    }

    public override void Reason()
    {
        if (target.data.type == 1)
            target.ChangeState(SubAppUITranID.cloud);
    }

    public override void Act()
    {
    }
}
