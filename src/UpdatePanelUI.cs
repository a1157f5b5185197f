/*
 * Update panel for a sub-app. Message 15062 carries a SubAppBean, opens the panel and asks for
 * that app's packet config, then wires the update button according to the config's minver. Message
 * 15064 closes the panel, 15063 delivers the release note text fetched by getReleaseInfo, and
 * 15061 is accepted and ignored. Both button actions run a MsgTransction whose check can hand the
 * messages to a tip instead. open and close slide the content 1400 units and fade the CanvasGroup
 * over 0.3 seconds.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpdatePanelUI : PanelUIBehaviour {
    /// <summary>
    /// Set by message 15062 and read by every later step; the button handlers log an error and
    /// return while it is null.
    /// </summary>
    SubAppBean bean;
    Text updatetext;
    Transform anim;
    void Awake() {
        msgids = new ushort[] {
            15061,
            15062,
            15064,
            15063
        };
        RegisterSelf(this, msgids);
    }

    void Start() {
        updatetext = GetUI("content/insScrollView/Viewport/intruduction").GetComponent<Text>();
        anim = transform.Find("content");
    }

    public override bool HandleMessage(MessageBase msg) {
        switch(msg.msgID) {
            case 15061:
                break;
            case 15062:
                bean = (msg as ObjectMessage).value as SubAppBean;
                open(true);
                // Fetched now and captured by the callback below, which replaces all of the
                // button's listeners each time a bean arrives.
                Button bt = GetUI("bottom/UpdateButton").GetComponent<Button>();

                SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, configdata => {
                    PacketResConfig packetResConfig = configdata[0] as PacketResConfig;
                    // When minver is below the version, for example 3 against 5, the note becomes
                    // a fixed text and the button runs restartdown. Otherwise, for example 5
                    // against 5, the button runs startUpdate and the note is fetched. int.Parse
                    // throws if VERSION is not an integer.
                    if(packetResConfig.minver < int.Parse(ExtConfig.VERSION)) {
                        bean.releasenote = "子应用版本过旧，请更新到最新版本后使用";
                        updatetext.text = bean.releasenote;
                        bt.onClick.RemoveAllListeners();
                        bt.onClick.AddListener(restartdown);
                    } else {
                        bt.onClick.RemoveAllListeners();
                        bt.onClick.AddListener(startUpdate);
                        getReleaseInfo();
                    }
                }, bean.appid));

                break;
            case 15064:
                close(true);
                break;
            case 15063:
                ResloadInfo ri = (msg as ObjectMessage).value as ResloadInfo;
                // A late reply for another sub-app leaves the shown app's note alone.
                if(ri.dataid != bean.appid) {
                    break;
                }
                bean.releasenote = ri.data as string;
                updatetext.text = bean.releasenote;
                break;
        }
        return true;
    }

    void getReleaseInfo() {
        StreamDataOrder order = new StreamDataOrder();

        ResloadInfo info = new ResloadInfo();
        // The note URL joins dlurl, the config name for the app id and relese_note.txt with
        // slashes.
        info.url = bean.dlurl + "/" + Config.packetidToConfig(bean.appid) + "/relese_note.txt";
        info.resname = "relese_note.txt";
        info.dataid = bean.appid;
        info.Tag += "&releasenote&" + bean.appid;
        info.type = InfoType.TextInfo;
        info.taskType = TaskType.StreamDataTask;
        info.isCookiesEnable = true;
        order.CreatorID = bean.appid;
        order.needhandleRes.Add(info);

        //启动和分配任务
        order.autoStartTask = true;
        order.autoAssignTask = true;

        //预先订阅任务结束之后发送的信息
        order.updateOrderTargetMsgID.Add(15063);
        SendMsg(new ObjectMessage(MessageConst.REQ_DATAM_CHREATEORDER, order));
    }

    public void startUpdate() {
        if(bean == null) {
            Debug.LogError("This SubAppbean is null");
            return;
        }

        MsgTransction trans = new MsgTransction();

        trans.AddMessage(new MessageBase[] {
            new StringMessage(MsgID.SUBAPPADDSUBBEAN, bean.appid),
            new StringMessage(MsgID.RESUMEDOWNLOAD, bean.appid),
            new ObjectMessage(MsgID.SUBAPPCHANGETRAN, SubAppPanelTranID.download)
        });


        // Under the wifi-only setting, with a network state other than 2, allow is set to false
        // and the queued messages become the tip's yes messages.
        trans.onCheck += () => {
            DataBase tempdb = new DataBase("userbean");
            UserInfoBean userbean = tempdb.Value as UserInfoBean;
            if(userbean.isonlywifi == 1 && Config.getNetState() != 2) {
                trans.allow = false;
                TipsBean tipsBean = new TipsBean();
                tipsBean.buttonNames = new string[] { "继续", "取消" };
                tipsBean.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tipsBean.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsBean));
            }
        };
        trans.Start();
    }

    public void restartdown() {
        if(bean == null) {
            Debug.LogError("This SubAppbean is null");
            return;
        }
        MsgTransction trans = new MsgTransction();

        // The cancel and delete messages for the app id are queued ahead of re-adding the bean, so
        // the array order is the queue order.
        trans.AddMessage(new MessageBase[] {
            new StringMessage(MsgID.DELADDZIPIDNET, bean.appid),
            new StringMessage(MsgID.CANCELDOWNTASK, bean.appid),
            new StringMessage(MsgID.DELUNLIST, bean.appid),
            new StringMessage(MsgID.PAUSEDOWNLOADONE, bean.appid),
            new StringMessage(MsgID.SUBAPPADDSUBBEAN, bean.appid),
            new ObjectMessage(MsgID.ADDZIPIDNET, bean),
            new ObjectMessage(MsgID.SUBAPPCHANGETRAN, SubAppPanelTranID.download)
        });

        trans.onCheck += () => {
            DataBase tempdb = new DataBase("userbean");
            UserInfoBean userbean = tempdb.Value as UserInfoBean;
            if(userbean.isonlywifi == 1 && Config.getNetState() != 2) {
                trans.allow = false;
                TipsBean tipsBean = new TipsBean();
                tipsBean.buttonNames = new string[] { "继续", "取消" };
                tipsBean.title = "使用运营商网络下载？";
                tipsBean.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tipsBean.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsBean));
            }
        };
        trans.Start();


    }

    public override void open(bool turnblockedRaycast = true) {
        // The argument is ignored and true is always passed to the base.
        base.open(turnblockedRaycast: true);
        //anim
        DOTween.To(() => {
            return anim.localPosition - new Vector3(0, 1400, 0);
        }, x => {
            anim.localPosition = x;
        }, anim.localPosition, 0.3f);

        DOTween.To(() => {
            return 0f;
        }, x => {
            GetComponent<CanvasGroup>().alpha = x;
        }, 1f, 0.3f);



    }

    public override void close(bool turnblockedRaycast = true) {
        //anim
        Vector3 pos = anim.localPosition;

        DOTween.To(() => {
            return anim.localPosition;
        }, x => {
            anim.localPosition = x;
        }, anim.localPosition - new Vector3(0, 1400, 0), 0.3f).OnComplete(() => {
            anim.localPosition = pos;
            base.close(turnblockedRaycast: true);
            Debug.Log("close");
        });

        DOTween.To(() => {
            return 1f;
        }, x => {
            GetComponent<CanvasGroup>().alpha = x;
        }, 0f, 0.3f);


    }
}
