/*
 * Polls for a newer app build and raises an update prompt when one is found. On a timer or on
 * request, CheckUpdate builds a stream-data order for config/appinfo.txt under the bucket root URL
 * and sends it as a new resource order. The order names APP_VERCONFIG as its update target, so the
 * downloaded AppConfigInfo comes back through HandleMessage. There its Build is compared with the
 * stored buildVersionCode, and a higher one is sent on with GAMEOBJECT_ACTIVE. The enable and
 * disable messages toggle the checkUpdate flag and the repeating invoke together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QUAROVEL;
using System.IO;
public class AppHotfixCtrl : HotfixControllerBase
{
    List<AppDataBean> updatelist;
    /// <summary>
    /// Seconds between automatic checks; Start replaces this value with the stored span before
    /// scheduling.
    /// </summary>
    float update_span = 10;
    public bool checkUpdate = true;
	public bool autoCheckUpdate = true;
    /// <summary>
    /// Created in Start, so Start must run before an APP_VERCONFIG reply is handled.
    /// </summary>
    AppConfigInfo info;
    void Awake()
    {
        // RegisterSelf routes every id in this array to HandleMessage.
        msgids = new ushort[]{ MsgIDs.GET_NEW_APP_STOP_CHECK,
                                MsgIDs.GET_NEW_APP,
                                MsgIDs.APP_VERCONFIG,
                                MsgIDs.DISABLE_APP_CHECK,
                                MsgIDs.ENABLE_APP_CHECK,
                               15023,
                                15021};
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    void Start()
    {
        // Until extconfig.json has been read once, the key is unset and the default span applies.
        update_span = PlayerPrefs.GetFloat(PlayerPrefsKey.APP_CHECK_UPDATE_SPAN, ExtConfig.APP_CHECK_UPDATE_SPAN);
        info = new AppConfigInfo();
        info.platform = Config.DEVICE;
        if (autoCheckUpdate)
        {
            // The first delay and the repeat are the same, e.g. a span of 10 gives checks at 10 s,
            // 20 s, 30 s and so on.
            InvokeRepeating("CheckUpdate", update_span, update_span);
        }

    }

    /// <summary>
    /// Returns true for every id, whether it was handled or not.
    /// </summary>
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgIDs.GET_NEW_APP:
                // A requested check still passes through the network and checkUpdate guards in
                // CheckUpdate.
                CheckUpdate();
                break;
            case MsgIDs.GET_NEW_APP_STOP_CHECK:
                // Stops only the timer; checkUpdate keeps its value, so GET_NEW_APP can still run
                // a check.
                CancelInvoke("CheckUpdate");
                break;
            case MsgIDs.APP_VERCONFIG:
                ObjectMessage objmsg = msg as ObjectMessage;
                AppConfigInfo newbean = objmsg.value as AppConfigInfo;
                newbean.handleText();
                // Only a strictly higher build than the stored buildVersionCode (default 1)
                // triggers the prompt; it is read now, since supportConfig.json is read after Start.
                info.Build = PlayerPrefs.GetInt("buildVersionCode", 1);
                if (newbean.Build > info.Build)
                {
                    // The whole downloaded bean is passed on, after handleText has run on it.
                    SendMsg(new ObjectMessage(MsgIDs.GAMEOBJECT_ACTIVE, newbean));
                }
                break;
            case MsgIDs.DISABLE_APP_CHECK:
                disableCheckUpdate();
                break;
            case MsgIDs.ENABLE_APP_CHECK:
                enableCheckUpdate();
                break;

            default:
                break;
        }
        return true;
    }
    /// <summary>
    /// Cancels before rescheduling so repeated enable messages never stack two timers; with
    /// autoCheckUpdate off, only the flag changes.
    /// </summary>
    void enableCheckUpdate()
    {
        checkUpdate = true;
        if (autoCheckUpdate)
        {
            CancelInvoke("CheckUpdate");
            InvokeRepeating("CheckUpdate", update_span, update_span);
        }
    }
    /// <summary>
    /// Clearing the flag as well as the timer makes GET_NEW_APP requests return early until checks
    /// are enabled again.
    /// </summary>
    void disableCheckUpdate()
    {
        checkUpdate = false;
        CancelInvoke("CheckUpdate");
    }
    /// <summary>
    /// Returns quietly when offline or disabled; otherwise it only queues the order, and the result
    /// arrives later as APP_VERCONFIG.
    /// </summary>
    void CheckUpdate()
    {
        if (Config.getNetState() == (int)NetworkReachability.NotReachable)
        {
            return;
        }
        if (!checkUpdate)
        {
            return;
        }
		CreateUpdateAppDownOrder();
		Debug.Log("app CheckUpdate");
    }
    StreamDataOrder CreateUpdateAppDownOrder()
    {
        AppConfigInfo appbean = new AppConfigInfo();
        string relativePath = "config/appinfo.txt";
        // Relative Uri resolution replaces the root's last segment unless the root ends in '/': a
        // root ending in /a/b gives /a/config/appinfo.txt, while /a/b/ gives
        // /a/b/config/appinfo.txt.
        string url = new Uri(new Uri(ExtConfig.BUCKETROOTURL), relativePath).AbsoluteUri;
        appbean.url = url;
        appbean.resname = relativePath;
        appbean.dataid = name;
        appbean.Tag += "&appconfig";
        // The download is cached under the same relative path below the cache root.
        appbean.savepath = Path.Combine(Config.CACHE_ROOTPATH, relativePath);
        appbean.taskType = TaskType.StreamDataTask;
        StreamDataOrder order = new StreamDataOrder();
        order.autoStartTask = true;
        order.autoAssignTask = true;
        order.needhandleRes.Add(appbean);
        // The order controllers shown key orders by CreatorID and reject a second order with the
        // same id while the first is held.
        order.CreatorID = name + "@appconfig";
        order.updateOrderTargetMsgID.Add(MsgIDs.APP_VERCONFIG);
        ObjectMessage addmsg = new ObjectMessage(MessageConst.MSG_RES_NEWORDER, order);
        SendMsg(addmsg);
        return order;
    }   
}
