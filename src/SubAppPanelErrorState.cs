/*
 * Error state of the sub-app panel. Entering requests the packet config and shows the progress
 * area with an error label and an empty red bar. It raises a tip for the app's errorbean if there
 * is one and picks the recovery button and stop action from the config's tags: NET_UPDATE stops
 * the update, ZIP offers retry and stops the install, NET_DOWNLOAD offers resume and stops the
 * download, and no config offers retry with StopDown. Leaving restores the download button and bar
 * colour, hides the recovery buttons, sends a delete-command tip and clears the stop listeners.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelErrorState : FSMStateBase
{
    public SubAppPanelCtrl target;
    private MsgUIBehaviour resumebt,replaybt;
    private Slider progressbar;
    private Button stopdownbtn;
    public SubAppPanelErrorState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.error;
    }

    public override void DoEnter()
    {
        target.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, configdata =>
        {
            target.resconfig = configdata[0] as PacketResConfig;
       }, target.curAppbean.appid));
        //init ui
        replaybt=target.GetUI("bottom/downmodel/replayButton");
        resumebt = target.GetUI("bottom/downmodel/resumedownButton");
        target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>().text = "发生错误";
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("bottom/downmodel").show();
        progressbar = target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>() ;
        progressbar.transform.Find("FillArea").GetComponent<Image>().color = Color.red;
        progressbar.value = 0;

        if (target.curAppbean.errorbean != null)
        {
            target.SendMsg(new ObjectMessage(QUAROVEL.MsgIDs.SHOW_TIP,target.curAppbean.errorbean));
        }
           
        stopdownbtn = target.GetUI("bottom/downmodel/stopdownButton").GetComponent<Button>();
        // A config with none of the three tags adds no stop listener and shows no recovery button.
        if (target.resconfig != null)
        {
            if (target.resconfig.Tags.hasType(ResConfigTag.NET_UPDATE))
            {
                stopdownbtn.onClick.AddListener(() =>
                {
                    target.StopUpdate();
                });
            }
            else if (target.resconfig.Tags.hasType(ResConfigTag.ZIP))
            {
                replaybt.show();
                stopdownbtn.onClick.AddListener(() =>
                {
                    target.StopInstall();
                });
            }
            else if (target.resconfig.Tags.hasType(ResConfigTag.NET_DOWNLOAD))
            {
                resumebt.show();
                stopdownbtn.onClick.AddListener(() =>
                {
                    target.StopDown();
                });
            }

        }
        else
        {
            replaybt.show();
            stopdownbtn.onClick.AddListener(() =>
            {
                target.StopDown();
            });
        }


       
    }

    public override void DoBeforeLeaving()
    {
       
        target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>().text = "发生错误";
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/downmodel").hide();
        resumebt.hide();
        replaybt.hide();
        // Restores the bar's normal fill colour, (249, 178, 52), after the red set on entry.
        progressbar.transform.Find("FillArea").GetComponent<Image>().color = new Color32(249, 178, 52, 255);
        target.SendMsg(new ObjectMessage(15006, new TipsBean() { id = QUAROVEL.MsgIDs.SUBSCENE_COMMAND_DELETE })); 
        // Clears the listener chosen on entry so the next state gets a stop button with no
        // listeners.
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
