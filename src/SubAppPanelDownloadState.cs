/*
 * Download state of the sub-app panel. Entering caches the pause and stop buttons, the progress
 * bar and the size text, and hides the stop button. CopyStateData then swaps the download button
 * for the progress area, with an animation when coming from the cloud state. Act asks for the
 * packet config until one arrives, wiring the stop button to StopUpdate for NET_UPDATE packets and
 * to StopDown otherwise, and after that polls order progress into the bar and text. Reason moves
 * on when the app's type becomes LOCAL, ERRPR, PENDINGDOWN or DECOMPRESS, and leaving restores the
 * buttons and drops the stop listeners.
 */
using DG.Tweening;
using Common;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelDownloadState : FSMStateBase
{
    public SubAppPanelCtrl target;
    private Slider progressbar;
    private Text cursizeText;
    private Button stopdownbtn;
    private MsgUIBehaviour pausebt;
    /// <summary>
    /// False until a reply brings a non-null packet config; it decides whether Act requests the
    /// config or polls progress.
    /// </summary>
    private bool isinitialized;

    public SubAppPanelDownloadState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.download;
    }

    public override void DoEnter()
    {
        pausebt = target.GetUI("bottom/downmodel/pausedownButton");
        progressbar = target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>();
        cursizeText = target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>();
        stopdownbtn = target.GetUI("bottom/downmodel/stopdownButton").GetComponent<Button>();
        target.GetUI("bottom/downmodel/stopdownButton").hide();
        // Reset so the first Act after entry requests the config again.
        isinitialized = false;
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/downmodel").hide();
        pausebt.hide();
        // Removes the listener added in Act so it does not stay on the shared stop button after
        // this state is left.
        stopdownbtn.onClick.RemoveAllListeners();
        target.GetUI("bottom/downmodel/stopdownButton").show();
        isinitialized = false;
    }

    public override void CopyStateData(FSMStateBase state)
    {
        var downBT = target.GetUI("bottom/DownButton");
        switch (state.ID)
        {
            case (ushort)SubAppPanelTranID.cloud:
                
                var downBTrect = downBT.GetComponent<RectTransform>();
                var txt = downBT.GetComponentInChildren<Text>();
                var size = downBTrect.sizeDelta;
                // The label fades out over the same 0.5 s as the width animation, then
                // Rewind(true) restores its alpha for the next time the button is shown.
                var textfade = txt.DOFade(0,0.5f);
                textfade.OnComplete(() =>
                {
                    textfade.Rewind(true);
                });
                // The button widens to 980 over 0.5 s; when done its original size is put back
                // before it is hidden and the progress area is shown in its place.
                downBTrect.DOSizeDelta(new Vector2(980, downBTrect.sizeDelta.y), 0.5f).OnComplete(() =>
               {
                   downBTrect.sizeDelta = size;
                   downBT.hide();
                   target.GetUI("bottom/downmodel").show();
               });
                break;
            // From any state other than cloud the swap happens at once, with no animation.
            default:
                downBT.hide();
                target.GetUI("bottom/downmodel").show();
                break;
        }
    }

    public override void Reason()
    {
        // Any other type leaves the panel in this state.
        if(target.curAppbean.type == AppType.LOCAL)
            target.ChangeState(SubAppPanelTranID.local);
        else if (target.curAppbean.type == AppType.ERRPR)
            target.ChangeState(SubAppPanelTranID.error);
        else if (target.curAppbean.type == AppType.PENDINGDOWN)
            target.ChangeState(SubAppPanelTranID.pendingdown);
        else if (target.curAppbean.type == AppType.DECOMPRESS)
            target.ChangeState(SubAppPanelTranID.decompress);
    }

    public override void Act()
    {
        if (!isinitialized)
        {
            // Sent on each Act call while isinitialized is false; only a reply with a non-null
            // config sets it, so a null reply leads to another request.
            target.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, configdata =>
            {
                target.resconfig = configdata[0] as PacketResConfig;
                if (target.resconfig != null)
                {
                    isinitialized = true;
                    //init ui with resconfig

                    pausebt.show();
                    target.GetUI("bottom/downmodel/stopdownButton").show();
                    if (target.resconfig.Tags.hasType(ResConfigTag.NET_UPDATE))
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
            }, target.curAppbean.appid));
            // Shown while the config is awaited and replaced by the percentage once progress
            // polling starts.
            cursizeText.text = "正在初始化下载";
        }
        else
        {
            target.SendMsg(new EventMessage(QUAROVEL.MsgIDs.QUERY_ORDER_PROGRESS, objs =>
            {
                // The reply's second element is the progress as a fraction; e.g. 0.425 shows as
                // 42.5% through the "0.0%" format.
                progressbar.value = (float)objs[1];
                cursizeText.text = "已下载" + progressbar.value.ToString("0.0%");
            },target.curAppbean.appid));
        }
    }
}
