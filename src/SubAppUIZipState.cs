/*
 * Decompress state of a SubAppMsgUI: it reuses the download overlay and switches state on the
 * app's type.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SubAppUIZipState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIZipState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppUIStateID.Zip;
    }

    public override void DoEnter()
    {
        target.downmodel.show(false);
    }

    public override void DoBeforeLeaving()
    {
        target.downmodel.hide(false);
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        if (target.data != null)
        {
            // Type 1 goes to cloud and the error type to error, while LOCAL first sends message
            // 15040 with the data and then goes to local; any other type stays here.
            switch (target.data.type)
            {
                case 1:
                    target.ChangeState(SubAppUITranID.cloud);
                    break;
                case AppType.ERRPR:
                    target.ChangeState(SubAppUITranID.error);
                    break;
                case AppType.LOCAL:
                    target.SendMsg(new ObjectMessage(15040, target.data));
                    target.ChangeState(SubAppUITranID.local);
                    break;
            }
        }
    }

    public override void Act()
    {
    }
}
