/*
 * Periodically checks queued sub-app packets for newer resource versions. ADD_SUBAPP_TO_UPDATELIST
 * queues packets, and STOP_SUBAPP_UPDATE_CHECK or CANCEL_CURRENT_RESORDER remove them. On each
 * timer tick, CheckUpdate walks the queue, drops entries that no longer qualify, and sends one
 * stream-data order per remaining packet, whose reply goes to STREAMDOWNLOAD_VERCONFIG.
 * START_SUBAPP_UPDATE_CHECK sends a single such order at once, without queuing the packet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QUAROVEL;
public class PacketResHotfixCtrl : HotfixControllerBase
{
    List<PacketResConfig> updatelist ;
    float update_span = 10;
    public bool checkUpdate = true;
    /// <summary>
    /// Refreshed from ExtConfig.VERSION for each entry that CheckUpdate visits.
    /// </summary>
    int appver = 0;
    void Awake()
    {
        updatelist = new List<PacketResConfig>();
        msgids = new ushort[]{ MsgIDs.ADD_SUBAPP_TO_UPDATELIST,
                                   MsgIDs.START_SUBAPP_UPDATE_CHECK,
                                   MsgIDs.STOP_SUBAPP_UPDATE_CHECK,
                                   MsgIDs.CANCEL_CURRENT_RESORDER
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    void Start()
    {
        update_span = PlayerPrefs.GetFloat(PlayerPrefsKey.SUBAPP_CHECK_UPDATE_SPAN, ExtConfig.SUBAPP_CHECK_UPDATE_SPAN);
        // The first check runs after 5 s; until extconfig.json has been read once, the default span applies.
        InvokeRepeating("CheckUpdate", 5, update_span);

    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgIDs.START_SUBAPP_UPDATE_CHECK:
                ObjectMessage startmsg = msg as ObjectMessage;
                CreateUpdateSubAppResDownOrder(startmsg.value as PacketResConfig);
                break;
            case MsgIDs.ADD_SUBAPP_TO_UPDATELIST:
                Debug.Log("add subapp CheckUpdate");
                ObjectMessage addmsg = msg as ObjectMessage;
                // Guards against queuing the same config twice.
                if (!updatelist.Contains(addmsg.value as PacketResConfig))
                {
                    updatelist.Add(addmsg.value as PacketResConfig);
                }
                break;
            case MsgIDs.STOP_SUBAPP_UPDATE_CHECK:
                Debug.Log("Dequeue subapp CheckUpdate");
                ObjectMessage rmmsg = msg as ObjectMessage;
                updatelist.Remove(rmmsg.value as PacketResConfig);
                break;
            case MsgIDs.CANCEL_CURRENT_RESORDER:
                // Only empties the queue; the timer keeps running over the empty list.
                updatelist.Clear();
                
                break;

            default:
                break;
        }

        return true;
    }
    void CheckUpdate()
    {
        if (!checkUpdate)
        {
            return;
        }
        Debug.Log("Subapp CheckUpdate");
        // Walks backwards, so RemoveAt(i) does not shift entries that are still to be visited.
        for (int i = updatelist.Count - 1; i >= 0; i--)
        {
            PacketResConfig bean = updatelist[i];
            // A config without the tag type tested here is dropped from the queue.
            if (!bean.Tags.hasType(303))
            {
                updatelist.RemoveAt(i);
                continue;
            }
            appver = int.Parse(ExtConfig.VERSION);
            // E.g. minver 3 with app version 4: tagged NET_UPDATE and dequeued without a download;
            // minver 4 or more: an order is sent and the entry stays queued for the next pass.
            if (bean.minver < appver)
            {
                bean.Tags.AddType(new TypeBase(ResConfigTag.NET_UPDATE));
                updatelist.RemoveAt(i);
                continue;
            }
            CreateUpdateSubAppResDownOrder(updatelist[i]);
        }
    }

    StreamDataOrder CreateUpdateSubAppResDownOrder(PacketResConfig bean)
    {
        Debug.Log("check update bean appid = " + bean.packetid);
        PacketVerInfo appbean = new PacketVerInfo(bean.packetid);
        string url = Config.baseURLToUpdateURL(bean.url);
        appbean.Rooturl = url;
        appbean.taskType = TaskType.StreamDataTask;
        StreamDataOrder order = new StreamDataOrder();
        order.autoStartTask = true;
        order.autoAssignTask = true;
        order.needhandleRes.Add(appbean);
        order.CreatorID = bean.packetid;
        order.tag += "@checkupdate";
        order.updateOrderTargetMsgID.Add(MsgIDs.STREAMDOWNLOAD_VERCONFIG);
        ObjectMessage addmsg = new ObjectMessage(MessageConst.MSG_RES_NEWORDER, order);
        SendMsg(addmsg);
        return order;
    }
}
