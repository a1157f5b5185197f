/*
 * Pending-download state of the sub-app panel: entering shows the progress area at zero with a
 * waiting label and the resume button, and requests the packet config. It attaches StopUpdate to
 * the stop button for a NET_UPDATE config and StopDown otherwise. Leaving restores the download
 * button, hides the progress area and resume button, and clears the stop listeners.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPendingDownState : FSMStateBase
{
    public SubAppPanelCtrl target;
    private MsgUIBehaviour resumebt;
    private Button stopdownbtn;
    public SubAppPendingDownState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.pendingdown;
    }

    public override void DoEnter()
    {
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("bottom/downmodel").show();
        resumebt= target.GetUI("bottom/downmodel/resumedownButton");
        resumebt.show();
        var progressbar = target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>();
        var cursizeText = target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>();
        progressbar.value = 0;
        cursizeText.text =  "等待下载";

        target.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, configdata =>
        {
            target.resconfig = configdata[0] as PacketResConfig;
        }, target.curAppbean.appid));
        stopdownbtn = target.GetUI("bottom/downmodel/stopdownButton").GetComponent<Button>();
        // A null config falls to the else branch, so the stop button then calls StopDown.
        if (target.resconfig != null && target.resconfig.Tags.hasType(ResConfigTag.NET_UPDATE))
        {
            stopdownbtn.onClick.AddListener(() =>
            {
                target.StopUpdate();
            });
        }
        else
        {
            stopdownbtn.onClick.AddListener(() =>
            {
                target.StopDown();
            });
        }
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/downmodel").hide();
        resumebt.hide();
        stopdownbtn.onClick.RemoveAllListeners();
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
