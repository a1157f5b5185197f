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
        stateID = 115;
    }

    public override void DoEnter()
    {
        target.RegisterSelf(target, new ushort[] {
            15036 });
        // Each entry instantiates a fresh material copy, so the icon's material is never shared
        // with other tiles.
        RawImage ri = target.icon.GetComponent<RawImage>();
        ri.material = GameObject.Instantiate(Resources.Load<Material>("Shaders/normal"));
        //以下为修补更新用
        target.SendMsg(new EventMessage(18015, delegate (object[] configdata)
        {
            target.resconfig = configdata[0] as PacketResConfig;
        }, new object[] { target.data.appid }));
    }

    public override void DoBeforeLeaving()
    {
        target.UnRegisterSelf(target, new ushort[] {
            15036
        });
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        // Tag 302 on the fetched config moves an installed package into the update state ahead of
        // the type check.
        if (target.resconfig != null && target.resconfig.Tags.hasType(302))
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
        // A press held for at least 0.8 seconds sends 15036 on every frame until the press ends.
        if (target.pressed && (Time.time - target.curtime) >= 0.8f)
        {
            target.SendMsg(new MessageBase(15036));
        }
    }
}
