/*
 * Owns resource download orders and drives their tasks through the downloader by message.
 * handleOrder stores an order in orderTree under its CreatorID, turns each resource info into a
 * task registered under the order id, then assigns the order's tasks and optionally starts them.
 * START, RESTART and PAUSE look the order up by CreatorID and forward its tasks. Each finished
 * task goes to UpdateOrder, which records progress or passes stream data to its info, notifies the
 * update targets and unregisters the task. When no task follows, it sends the finish messages and
 * removes the order.
 */
using System.Collections.Generic;

using UnityEngine;
using QUAROVEL;
public class ResDownloadOrderCtrl : OrderController
{
   
    void Awake()
    {
        msgids = new ushort[]{MsgIDs.RESDOWNLOAD_QUEREN_ORDER,
                               MsgIDs.RESDOWNLOAD_START_ORDER,
                               MsgIDs.RESDOWNLOAD_RESTART_ORDER,
                                MsgIDs.RESDOWNLOAD_PAUSE_ORDER,
                                MsgIDs.RESDOWNLOAD_DONE_TASK,
                                MsgIDs.RESDOWNLOAD_DISPOSE_ORDER,
                                 MsgIDs.RESDOWNLOAD_CLEAR_ALL_DATA,
                                 18038,
                                 MsgIDs.RESDOWNLOAD_HANDLE_ORDER,
                                 18040,
                                 MsgIDs.QUERY_ORDER_PROGRESS,
                                 MsgIDs.RESDOWNLOAD_ORDER_CLEAR_ALL_CACHE,
                                 MsgID.DELADDZIPIDNET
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
            
			case MsgIDs.RESDOWNLOAD_QUEREN_ORDER:
				break;
			case MsgIDs.RESDOWNLOAD_START_ORDER:
                StringMessage str = msg as StringMessage;
                Debug.Log(str.value);
                if (orderTree.ContainsKey(str.value))
                {
                    Debug.Log("ContainsKey=" + str.value);
                    // The message carries the order's CreatorID; unknown ids are ignored.
                    ObjectMessage smsg = new ObjectMessage(MsgIDs.DOWNLOAD_BEGAIN_TASK, tasks[orderTree[str.value].id]);
                    SendMsg(smsg);
                }
				break;

            case MsgIDs.RESDOWNLOAD_RESTART_ORDER:
                StringMessage resmsg = msg as StringMessage;
                if (orderTree.ContainsKey(resmsg.value))
                {
                    ObjectMessage rehmsg = new ObjectMessage(MsgIDs.DOWNLOAD_RESTART_TASK, tasks[orderTree[resmsg.value].id]);
                    SendMsg(rehmsg);
                }

                break;

            case MsgIDs.RESDOWNLOAD_PAUSE_ORDER:
                StringMessage spmsg = msg as StringMessage;
                if (orderTree.ContainsKey(spmsg.value))
                {
                    ObjectMessage pamsg = new ObjectMessage(MsgIDs.DOWNLOAD_PAUSE_TASK, tasks[orderTree[spmsg.value].id]);
                    SendMsg(pamsg);
                }
				break;

             case MsgIDs.RESDOWNLOAD_DONE_TASK:
				ObjectMessage donemsg = msg as ObjectMessage;
				ResTask donetask = donemsg.value as ResTask;
                UpdateOrder(donetask);
				break;

            case MsgIDs.RESDOWNLOAD_DISPOSE_ORDER:
                StringMessage dstrmsg = msg as StringMessage;
                // A delete cancels the book's order whether or not one is live: none is left alone.
                if (orderTree.ContainsKey(dstrmsg.value))
                {
                    DisposeOrder(dstrmsg.value);
                }
                
                break;

            case MsgIDs.RESDOWNLOAD_CLEAR_ALL_DATA:
				// CLEAR_ALL_DATA also asks the downloader to clear its cache, whereas
				// ORDER_CLEAR_ALL_CACHE only calls deleteAlldata.
				SendMsg(new MessageBase(MsgIDs.DOWNLOAD_TO_CLEAR_CACHE));
                deleteAlldata();
				break;
			
            case MsgIDs.RESDOWNLOAD_HANDLE_ORDER:
                ObjectMessage handleordermsg = msg as ObjectMessage;
                OrderBase order = handleordermsg.value as OrderBase;
                handleOrder(order);
                break;

                // Answers through the caller's callback with [orderID, progress], and an unknown
                // order reports 0. datas[0] must be the order id string.
                case MsgIDs.QUERY_ORDER_PROGRESS:
                EventMessage eventmsg = msg as EventMessage;
                float progress = 0;
                string orderID = eventmsg.datas[0] as string;
                if (orderTree.ContainsKey(orderID))
                {
                    OrderBase o = orderTree[orderID];
                    progress = getOrderProgress(o);
                }
                eventmsg.datas = new object[2] { orderID,progress};
                eventmsg.callback(eventmsg.datas);
                break;
            case MsgIDs.RESDOWNLOAD_ORDER_CLEAR_ALL_CACHE:
                deleteAlldata();
                break;
            case MsgID.DELADDZIPIDNET:
                // A stop or restart drops the app's download order (6038's install), if one is
                // left, so the next order for the app is taken.
                string delid = (msg as StringMessage).value;
                if (orderTree.ContainsKey(delid))
                {
                    DisposeOrder(delid);
                }
                break;
			default:
				break;
		}
        return true;
	}
    



    /// <summary>
    /// Only one order per CreatorID may be held; a second is logged and dropped until the first
    /// finishes or is disposed. The order must be a ResOrderBase, and RegisterDownTask must run
    /// before tasks[preAssignOrder.id] is read.
    /// </summary>
    public  void handleOrder(OrderBase preAssignOrder)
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
        else {
            Debug.Log("autostart false  " + preAssignOrder.CreatorID);
        }
    }

    /// <summary>
    /// The caller checks orderTree first. This unregisters the order and reports
    /// RESDOWNLOAD_DONE_ORDER with its CreatorID.
    /// </summary>
    void DisposeOrder(string creatorID)
    {
        OrderBase preAssignOrder = orderTree[creatorID];
        UnRegisterOrder(orderTree[preAssignOrder.CreatorID], true);
        SendMsg(new StringMessage(MsgIDs.RESDOWNLOAD_DONE_ORDER, preAssignOrder.CreatorID));
    }

    /// <summary>
    /// A finished task whose CreatorID has no held order is ignored.
    /// </summary>
    void UpdateOrder(ResTask donetask)
    {
        string creatorid = donetask.CreatorID;
        if (orderTree.ContainsKey(creatorid))
        {
            OrderBase preAssignOrder = orderTree[creatorid];
            InfoBase info = preAssignOrder.getInfo(donetask.resid);
            switch (preAssignOrder.type)
            {
                case OrderType.downloadResOrder:
                    // Progress is stored twice: in the database by CreatorID, and in PlayerPrefs
                    // under the order tag, which is deleted when the order finishes.
                    DBHelper.UpdateOrderProgress(preAssignOrder.CreatorID, ((DownloadOrderBase)preAssignOrder).progress);
                    PlayerPrefs.SetFloat(preAssignOrder.tag, ((DownloadOrderBase)preAssignOrder).progress);
                    break;
                case OrderType.StreamDataOrder:
                    ((IHandleInfoData)info).handleData(((StreamDataTask)donetask).data);
                    break;
                default:
                    break;
            }
            List<ushort> targetids = preAssignOrder.updateOrderTargetMsgID;
            for (int i = 0; i < targetids.Count; i++)
            {
                SendMsg(new ObjectMessage(targetids[i], info));
            }
            preAssignOrder.deleteHandleRes(info);
			// next is read before UnRegisterTask, so the test below still knows whether another
			// task follows.
			TaskBase task = donetask.next;
            UnRegisterTask(preAssignOrder.id, donetask);
			// No following task means this was the last one: the finish targets get the order, its
			// progress key is removed, and it is unregistered before RESDOWNLOAD_ORDER_FINISHED is
			// sent.
			if (task == null)
			{
				List<ushort> finishids = preAssignOrder.OrderFinishTargetMsgID;
				for (int i = 0; i < finishids.Count; i++)
				{
					SendMsg(new ObjectMessage(finishids[i], preAssignOrder));
				}

                PlayerPrefs.DeleteKey(preAssignOrder.tag);
                UnRegisterOrder(orderTree[preAssignOrder.CreatorID], true);
                SendMsg(new ObjectMessage(MsgIDs.RESDOWNLOAD_ORDER_FINISHED, preAssignOrder));
            }

        }
    }

    /// <summary>
    /// Only download orders report progress; every other type gives 0. The method sums progress
    /// times size over the tasks linked by next, starting at tasks[order.id], and lets CalcProgress
    /// scale the sum. E.g. tasks at 0.5 of 100 and 1.0 of 50 give a sum of 100.
    /// </summary>
    public float getOrderProgress(OrderBase order) {
        float progress = 0;
        switch (order.type)
        {
            case OrderType.none:
                break;
            case OrderType.downloadResOrder:
                float sum = 0;
                int maxtryenqueuedepth = 0;
                DownResTask task = tasks[order.id] as DownResTask;
                DownloadOrderBase dorder = (DownloadOrderBase)order;
                while (task != null && maxtryenqueuedepth < 1)
                {
                    sum += task.progress * task.size;
                    task = task.next as DownResTask;
                }
                progress = dorder.CalcProgress(sum);
                break;
            case OrderType.StreamDataOrder:
                break;
            case OrderType.ResModifyOrder:
                break;
            default:
                break;

        }
        return progress;
    }

    /// <summary>
    /// Each info becomes one task chosen by its taskType, and only stream-data tasks copy the
    /// cookie flag. Every task gets the info's tag and the order's CreatorID, and UpdateOrder later
    /// uses that CreatorID to find the order.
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
            Debug.LogWarning("resinfo state"+ info.state);
            DownResTask task = null;
            switch (info.taskType)
            {
                case TaskType.WWWDownTask:
                    task = new WWWDownTask(info);
                    break;
                case TaskType.HttpDownTask:
                    task = new HttpDownTask(info);
                    break;
                case TaskType.StreamDataTask:
                    task = new StreamDataTask(info);
                    task.IsCookiesEnabled = info.isCookiesEnable;
                    break;
                    default:
                    break;

            }
            task.tag = info.Tag;
            task.CreatorID = order.CreatorID;
            RegisterTask(order.id, task);
        }

    }
    
}
