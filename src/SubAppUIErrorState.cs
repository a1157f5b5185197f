/*
 * Error state of a SubAppMsgUI: shows the error overlay with a failure message and leaves once the
 * app's type is no longer the error type. The packet config fetched on entry decides both the text
 * and the next state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SubAppUIErrorState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIErrorState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppUIStateID.Error;
    }

    public override void DoEnter()
    {
        target.errormodel.show(false);
        target.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, delegate (object[] configdata)
        {
            target.resconfig = configdata[0] as PacketResConfig;
        }, new object[] { target.data.appid }));
        // The text uses target.resconfig right after the request, so it reflects the new config
        // only if the callback has already run.
        Text text = target.errormodel.transform.Find("message").GetComponent<Text>();
        if (target.resconfig != null && target.resconfig.Tags.hasType(ResConfigTag.ZIP))
        {
            text.text = "安装失败;(";
        }
        else
        {
            text.text = "下载失败;(";
        }
    }

    public override void DoBeforeLeaving()
    {
        target.errormodel.hide(false);
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        if (target.data != null && target.data.type != AppType.ERRPR)
        {
            // The checks run in order: a ZIP config goes to decompress, a NET_DOWNLOAD config to
            // download, then type 1 to cloud and LOCAL to local; if none match, this state is
            // kept.
            if (target.resconfig != null && target.resconfig.Tags.hasType(ResConfigTag.ZIP))
            {
                target.ChangeState(SubAppUITranID.decompress);
            }
            else if (target.resconfig != null && target.resconfig.Tags.hasType(ResConfigTag.NET_DOWNLOAD))
            {
                target.ChangeState(SubAppUITranID.download);
            }
            else if (target.data.type == 1)
            {
                target.ChangeState(SubAppUITranID.cloud);
            }
            else if (target.data.type == AppType.LOCAL)
            {
                target.ChangeState(SubAppUITranID.local);
            }
        }
    }

    public override void Act()
    {

    }
}
