/*
 * Local state of a SubAppMsgUI: listens for the delete message, fetches the packet config again
 * and turns a long press into a delete request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// SubApp Local State
/// </summary>
public class SubAppUILocalState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUILocalState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppUIStateID.Local;
    }

    public override void DoEnter()
    {
        target.RegisterSelf(target, new ushort[] {
            MessageConst.MSG_UI_DELSUBAPP });
        RawImage ri = target.icon.GetComponent<RawImage>();
        // Instantiate gives the icon its own copy of the material, so later edits do not touch the
        // loaded asset.
        ri.material = GameObject.Instantiate(Resources.Load<Material>("Shaders/normal"));
        //以下为修补更新用
        target.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, delegate (object[] configdata)
        {
            target.resconfig = configdata[0] as PacketResConfig;
        }, new object[] { target.data.appid }));
    }

    public override void DoBeforeLeaving()
    {
        target.UnRegisterSelf(target, new ushort[] {
            MessageConst.MSG_UI_DELSUBAPP
        });
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        // A config tagged NET_UPDATE moves to update before the type is checked.
        if (target.resconfig != null && target.resconfig.Tags.hasType(ResConfigTag.NET_UPDATE))
        {
            target.ChangeState(SubAppUITranID.update);
        }
        else if (target.data.type == 1)
        {
            target.ChangeState(SubAppUITranID.cloud);
        }
    }

    public override void Act()
    {
        // Once the press has lasted 0.8 seconds since curtime, each Act call sends the delete
        // message again for as long as pressed stays true.
        if (target.pressed && (Time.time - target.curtime) >= 0.8f)
        {
            target.SendMsg(new MessageBase(MessageConst.MSG_UI_DELSUBAPP));
        }
    }
}
