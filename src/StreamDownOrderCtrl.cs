/*
 * Runs the same order protocol as the resource download controller, but on its own
 * STREAMRESDOWNLOAD ids and for stream data only. Every info becomes a StreamDataTask, and every
 * finished task hands its data to its info and notifies the order's update targets.
 * DONE_ORDER_FROM_CACHE delivers cached data to the targets without removing the task or closing
 * the order, so a later real completion still runs the full path.
 */
using System.Collections.Generic;

using UnityEngine;
using QUAROVEL;

public class StreamDownOrderCtrl : OrderController
{

    void Awake()
    {
        msgids = new ushort[]{MsgIDs.STREAMRESDOWNLOAD_QUEREN_ORDER,
                               MsgIDs.STREAMRESDOWNLOAD_START_ORDER,
                               MsgIDs.STREAMRESDOWNLOAD_RESTART_ORDER,
                                MsgIDs.STREAMRESDOWNLOAD_PAUSE_ORDER,
                                MsgIDs.STREAMRESDOWNLOAD_DONE_TASK,
                                MsgIDs.STREAMRESDOWNLOAD_DISPOSE_ORDER,
                                 MsgIDs.STREAMRESDOWNLOAD_CLEAR_ALL_DATA,
                                 MsgIDs.STREAMRESDOWNLOAD_ORDER_CLEAR_ALL_CACHE,
                                 MsgIDs.STREAMRESDOWNLOAD_HANDLE_ORDER,
                                 MsgIDs.STREAMRESDOWNLOAD_DONE_ORDER_FROM_CACHE
        };
        RegisterSelf(this, msgids);
		ConvertInstance();
    }


    /// <summary>
    /// Returns true for every id.
    /// </summary>
    public override bool HandleMessage(MessageBase msg)
	{
		switch (msg.msgID)
		{
            
			case MsgIDs.STREAMRESDOWNLOAD_QUEREN_ORDER:
				break;
			case MsgIDs.STREAMRESDOWNLOAD_START_ORDER:
                StringMessage str = msg as StringMessage;
                if (orderTree.ContainsKey(str.value))
                {
                    // Unknown CreatorIDs are ignored, as in the restart and pause cases.
                    ObjectMessage smsg = new ObjectMessage(MsgIDs.DOWNLOAD_BEGAIN_TASK, tasks[orderTree[str.value].id]);
                    SendMsg(smsg);
                }
				break;

            case MsgIDs.STREAMRESDOWNLOAD_RESTART_ORDER:
                StringMessage resmsg = msg as StringMessage;
                if (orderTree.ContainsKey(resmsg.value))
                {
                    ObjectMessage rehmsg = new ObjectMessage(MsgIDs.DOWNLOAD_RESTART_TASK, tasks[orderTree[resmsg.value].id]);
                    SendMsg(rehmsg);
                }

                break;

            case MsgIDs.STREAMRESDOWNLOAD_PAUSE_ORDER:
                StringMessage spmsg = msg as StringMessage;
                if (orderTree.ContainsKey(spmsg.value))
                {
                    ObjectMessage pamsg = new ObjectMessage(MsgIDs.DOWNLOAD_PAUSE_TASK, tasks[orderTree[spmsg.value].id]);
                    SendMsg(pamsg);
                }
				break;

             case MsgIDs.STREAMRESDOWNLOAD_DONE_TASK:
				ObjectMessage donemsg = msg as ObjectMessage;
				ResTask donetask = donemsg.value as ResTask;
                UpdateOrder(donetask);
				break;

            case MsgIDs.STREAMRESDOWNLOAD_DONE_ORDER_FROM_CACHE:
                ObjectMessage donemsgFromCache = msg as ObjectMessage;
                ResTask donetaskFromCache = donemsgFromCache.value as ResTask;
                UpdateOrderFromCache(donetaskFromCache);
                break;

            case MsgIDs.STREAMRESDOWNLOAD_DISPOSE_ORDER:
                StringMessage dstrmsg = msg as StringMessage;
                // An id whose order has finished, or never came, has nothing to dispose.
                if (orderTree.ContainsKey(dstrmsg.value))
                {
                    DisposeOrder(dstrmsg.value);
                }
                
                break;

            case MsgIDs.STREAMRESDOWNLOAD_CLEAR_ALL_DATA:
				// CLEAR_ALL_DATA also asks the downloader to clear its cache; the next case only
				// calls deleteAlldata.
				SendMsg(new MessageBase(MsgIDs.DOWNLOAD_TO_CLEAR_CACHE));
                deleteAlldata();
				break;
			case MsgIDs.STREAMRESDOWNLOAD_ORDER_CLEAR_ALL_CACHE:
				deleteAlldata();
				break;
            case MsgIDs.STREAMRESDOWNLOAD_HANDLE_ORDER:
                ObjectMessage handleordermsg = msg as ObjectMessage;
                OrderBase order = handleordermsg.value as OrderBase;
                handleOrder(order);
                break;

			default:
				break;
		}
        return true;
	}





    /// <summary>
    /// A second order for a held CreatorID is logged and dropped; tasks are registered before
    /// tasks[preAssignOrder.id] is read.
    /// </summary>
    public void handleOrder(OrderBase preAssignOrder)
    {
        if (preAssignOrder == null)
        {
            Debug.LogError("preAssignOrder is null");
            return;
        }
        Debug.Log("handleOrder" + preAssignOrder.id);
        if (orderTree.ContainsKey(preAssignOrder.CreatorID))
        {
            Debug.LogError("每一个订单链中的订单，只允许按顺序单个处理");
            return;
        }
        orderTree.Add(preAssignOrder.CreatorID, preAssignOrder);
        RegisterDownTask(preAssignOrder as ResOrderBase);
        ObjectMessage msg = new ObjectMessage(MsgIDs.DOWNLOAD_ASSIGN_TASK, tasks[preAssignOrder.id]);
        SendMsg(msg);
        if (preAssignOrder.autoStartTask)
        {
            ObjectMessage startMsg = new ObjectMessage(MsgIDs.DOWNLOAD_BEGAIN_TASK, tasks[preAssignOrder.id]);
            Debug.Log("autostart  " + preAssignOrder.CreatorID);
            SendMsg(startMsg);

        }
        else
        {
            Debug.Log("autostart false  " + preAssignOrder.CreatorID);
        }
    }

    /// <summary>
    /// Reports removal with RESDOWNLOAD_DONE_ORDER, the same id the resource controller uses.
    /// </summary>
    void DisposeOrder(string creatorID)
    {
        OrderBase preAssignOrder = orderTree[creatorID];
        UnRegisterOrder(orderTree[preAssignOrder.CreatorID], true);
        SendMsg(new StringMessage(MsgIDs.RESDOWNLOAD_DONE_ORDER, preAssignOrder.CreatorID));
    }

    /// <summary>
    /// Delivers the data like UpdateOrder but leaves the info, the task and the order registered.
    /// </summary>
    void UpdateOrderFromCache(ResTask donetask)
    {
        string creatorid = donetask.CreatorID;
        if (orderTree.ContainsKey(creatorid))
        {
            OrderBase preAssignOrder = orderTree[creatorid];
            InfoBase info = preAssignOrder.getInfo(donetask.resid);
            ((IHandleInfoData)info).handleData(((StreamDataTask)donetask).data);
            List<ushort> targetids = preAssignOrder.updateOrderTargetMsgID;
            for (int i = 0; i < targetids.Count; i++)
            {
                SendMsg(new ObjectMessage(targetids[i], info));
            }
        }
    }

    /// <summary>
    /// The task must be a StreamDataTask and the info must be IHandleInfoData. next is read before
    /// the task is unregistered, so a null next marks the last task.
    /// </summary>
    void UpdateOrder(ResTask donetask)
    {
        string creatorid = donetask.CreatorID;
        if (orderTree.ContainsKey(creatorid))
        {
            OrderBase preAssignOrder = orderTree[creatorid];
            InfoBase info = preAssignOrder.getInfo(donetask.resid);
            ((IHandleInfoData)info).handleData(((StreamDataTask)donetask).data);
            List<ushort> targetids = preAssignOrder.updateOrderTargetMsgID;
            for (int i = 0; i < targetids.Count; i++)
            {
                SendMsg(new ObjectMessage(targetids[i], info));
            }
            preAssignOrder.deleteHandleRes(info);
            TaskBase task = donetask.next;
            UnRegisterTask(preAssignOrder.id, donetask);
			if (task == null)
			{
				List<ushort> finishids = preAssignOrder.OrderFinishTargetMsgID;
				for (int i = 0; i < finishids.Count; i++)
				{
					SendMsg(new ObjectMessage(finishids[i], preAssignOrder));
				}
				// Finish step: the targets get the order, the PlayerPrefs key under its tag is
				// removed, and the order is unregistered before RESDOWNLOAD_ORDER_FINISHED is
				// sent.
				PlayerPrefs.DeleteKey(preAssignOrder.tag);
                UnRegisterOrder(orderTree[preAssignOrder.CreatorID], true);
                SendMsg(new ObjectMessage(MsgIDs.RESDOWNLOAD_ORDER_FINISHED, preAssignOrder));
            }
        }
    }
    /// <summary>
    /// Ignores info.taskType; every resource becomes a StreamDataTask carrying the info's cookie
    /// flag and tag and the order's CreatorID.
    /// </summary>
    public void RegisterDownTask(ResOrderBase order)
    {
        if (order == null)
        {
            Debug.LogError("Add DownloadInfo = null");
            return;
        }

        for (ushort i = 0; i < order.needhandleRes.Count; i++)
        {
            ResInfo info = order.needhandleRes[i] as ResInfo;
            DownResTask task = null;
            task = new StreamDataTask(info);
            task.IsCookiesEnabled = info.isCookiesEnable;
            task.tag = info.Tag;
            task.CreatorID = order.CreatorID;
            RegisterTask(order.id, task);
        }

    }

}
