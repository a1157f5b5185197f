/*
 * Update state of the sub-app panel: entering requests the packet config, hides the download
 * button and shows either the update button or the start button, then sends message 15062 with the
 * current app. Leaving restores the download button, hides the other two and sends 15064.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelUpdateState : FSMStateBase
{
    public SubAppPanelCtrl target;
    public SubAppPanelUpdateState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.update;
    }

    public override void DoEnter()
    {
        target.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig,configdata => {
            target.resconfig = configdata[0] as PacketResConfig;
        },target.curAppbean.appid));
        target.GetUI("bottom/DownButton").hide();
        // Uses resconfig as it stands at this point, which must be non-null; the update button
        // appears when minver is below the parsed ExtConfig.VERSION, e.g. minver 3 against "5".
        if (target.resconfig.minver < int.Parse(ExtConfig.VERSION))
        {
            target.GetUI("bottom/UpdateButton").show();
        }
        else
        {
            target.GetUI("bottom/StartButton").show();
        }

        target.SendMsg(new ObjectMessage(15062, target.curAppbean));

        Debug.Log("SubAppPanelUpdateState onEnter");
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/UpdateButton").hide();
        target.GetUI("bottom/StartButton").hide();
        target.SendMsg(new MessageBase(15064));
    }

    public override void CopyStateData(FSMStateBase state)
    {
        
    }

    public override void Reason()
    {
       
    }

    public override void Act()
    {
        
    }
}
