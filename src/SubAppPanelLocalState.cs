/*
 * Local state of the sub-app panel: entering swaps the download button for the start button and
 * requests the current app's packet config into resconfig. Reason moves to the update state once
 * that config carries the NET_UPDATE tag, and leaving swaps the buttons back.
 */
using UnityEngine;

public class SubAppPanelLocalState : FSMStateBase
{
    public SubAppPanelCtrl target;
    public SubAppPanelLocalState(SubAppPanelCtrl ctrl)
    {
    target = ctrl;
        stateID = (ushort)SubAppPanelTranID.local;
    }

    public override void Act()
    {
        
    }

    public override void Reason()
    {
        // resconfig comes from the 18015 reply sent on entry, which holds null for a packet with
        // no config
        if (target.resconfig != null && target.resconfig.Tags.hasType(ResConfigTag.NET_UPDATE))
        {
            target.ChangeState(SubAppPanelTranID.update);
        }
    }

    public override void CopyStateData(FSMStateBase state)
    {
        base.CopyStateData(state);
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/StartButton").hide();
        target.GetUI("bottom/DownButton").show();
    }

    public override void DoEnter()
    {
        Debug.Log("SubAppPanelLocalState onEnter");
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("bottom/StartButton").show();


        // The reply only stores the config; the update check is left to Reason.
        target.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, configdata =>
        {
            target.resconfig = configdata[0] as PacketResConfig;
        }, target.curAppbean.appid));
    }
}
