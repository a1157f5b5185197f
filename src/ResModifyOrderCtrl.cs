/*
 * Runs decompress orders the same way ResLoadOrderCtrl runs load orders, keyed by creator id in
 * orderTree, with its own ids 18065 to 18072. RegisterModifyTask turns each Zipinfo into a
 * DecompressTask, and finished ones come back as 18072, which ResourceTaskCtrl sends for that task
 * type. UpdateOrder passes the Zipinfo itself to the update ids, such as 6023 set by
 * PacketResCtrl, without handing it any task data. DELUNLIST also stops the named job in
 * ZIPManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;



public class ResModifyOrderCtrl : OrderController {

   

    void Awake()
    {
        msgids = new ushort[]{
           18065,
           18066,
           18069,
           18067,
           18068,
           18072,
           18070,
           18071,
           MsgID.DELUNLIST
         };

        RegisterSelf(this, msgids);

        ConvertInstance();

    }

    public override bool HandleMessage(MessageBase msg)
    {

        switch (msg.msgID)
        {
            case 18065:
                {


                }
                break;
            case 18066:
                {
                    var cmsg = msg as StringMessage;
                    // Start, pause and stop (18066, 18068, 18067) send the order's task on as
                    // 6002, 6003 and 6004; a creator id with no order does nothing.
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        var sendmsg = new ObjectMessage(6002, tasks[orderTree[cmsg.value].id]);
                        SendMsg(sendmsg);
                    }


                }
                break;
            case 18068:
                {
                    var cmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        var sendmsg = new ObjectMessage(6003, tasks[orderTree[cmsg.value].id]);
                        SendMsg(sendmsg);
                    }
                }
                break;
            case 18067:
                {
                    var cmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        var sendmsg = new ObjectMessage(6004, tasks[orderTree[cmsg.value].id]);
                        SendMsg(sendmsg);
                    }
                }
                break;
            case 18072:
                {
                    var cmsg = msg as ObjectMessage;
                    var task = cmsg.value as ResTask;
                    UpdateOrder(task);
                }
                break;
            case 18070:
                {
                    // An id whose order has finished, or never came, has nothing to dispose.
                    var cmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        DisposeOrder(cmsg.value);
                    }
                }
                break;
            case MsgID.DELUNLIST:
                {
                    // A stop takes the app off the unzip list: its 7z job ends and its decompress
                    // order, if one is left, is dropped.
                    var cmsg = msg as StringMessage;
                    // Stop runs even when no order is left for this id.
                    ZIPManager.Instance.Stop(cmsg.value);
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        DisposeOrder(cmsg.value);
                    }
                }
                break;
            case 18069:
                {
                    // All tasks are stopped through ResourceTaskCtrl before deleteAlldata runs.
                    SendMsg(new MessageBase(6006)); //停止所有任务
                    deleteAlldata();
                }
                break;
            case 18071:
                {
                    ObjectMessage cmsg = msg as ObjectMessage;
                    var order = cmsg.value as OrderBase;
                    handleOrder(order);
                }
                break;
            default:
                break;
        }
        return true;
    }

    public void handleOrder(OrderBase preAssignOrder)
    {
        if (preAssignOrder == null)
        {
            Debug.LogError("preAssignOrder is null");
            return;
        }
        Debug.Log("handleOrder" + preAssignOrder.id);
        // Only one decompress order per creator id may be in orderTree at a time; a duplicate is
        // logged and dropped.
        if (orderTree.ContainsKey(preAssignOrder.CreatorID))
        {
            Debug.LogError("每一个订单链中的订单，只允许按顺序单个处理");
            return;
        }


        orderTree.Add(preAssignOrder.CreatorID, preAssignOrder);

        //生成任务并发送
        this.RegisterModifyTask(preAssignOrder as ResOrderBase);

        // tasks[preAssignOrder.id] holds what RegisterModifyTask just registered.
        var CreateTaskmsg = new ObjectMessage(6001, tasks[preAssignOrder.id]);
        SendMsg(CreateTaskmsg);

        if (preAssignOrder.autoStartTask)
        {
            var startTaskmsg = new ObjectMessage(6002, tasks[preAssignOrder.id]);
            Debug.Log("autostart  " + preAssignOrder.CreatorID);
            SendMsg(startTaskmsg);
        }
        else
        {
            // Not started here; the task waits for a 6002, e.g. from an 18066 with this creator
            // id.
            Debug.Log("autostart false  " + preAssignOrder.CreatorID);

        }
    }

    void DisposeOrder(string creatorID)
    {
        // Throws if creatorID has no active order; callers dispose only orders that exist.
        var fileorder = orderTree[creatorID];
        UnRegisterOrder(orderTree[fileorder.CreatorID], true);
        // 18027 carries the creator id of the disposed order, as in ResLoadOrderCtrl.
        var finishmsg = new StringMessage(18027, fileorder.CreatorID);
        SendMsg(finishmsg);
    }

    void UpdateOrder(ResTask donetask)
    {


        //收到任务完成消息
        //根据creatorid找到订单，根据original发送对应的MSG并且删除订单中该文件的iteminfo
        string key = donetask.CreatorID;
        // Tasks whose creator id has no order in orderTree, e.g. after a DELUNLIST dispose, are
        // ignored.
        if (orderTree.ContainsKey(key))
        {
            OrderBase order = orderTree[key];
            //找出对应资源文件
            InfoBase resinfo = order.getInfo(donetask.resid);
            List<ushort> msglist = order.updateOrderTargetMsgID;
            for (int i = 0; i < msglist.Count; i++)
            {

                var updatemsg = new ObjectMessage(msglist[i], resinfo); //发送消息以改变对象
                SendMsg(updatemsg);
            }

            // Removed once, after all update ids have been sent.
            order.deleteHandleRes(resinfo);

            // Read before UnRegisterTask; null means this was the order's last task.
            TaskBase nexttask = donetask.next;

            UnRegisterTask(order.id, donetask);


            //订单完成
            if (nexttask == null)
            {

                //删除订单
                List<ushort> finishlist = order.OrderFinishTargetMsgID;
                for (int i = 0; i < finishlist.Count; i++)
                {

                    var updatemsg = new ObjectMessage(finishlist[i], order);
                    SendMsg(updatemsg);
                }
                UnRegisterOrder(orderTree[order.CreatorID], true);


                // 18026 follows the finish ids, after the order is unregistered.
                var finishmsg = new ObjectMessage(18026, order);
                SendMsg(finishmsg);
            }


        }
    }

    /// <summary>
    /// Each task carries the resource's Tag and the order's creator id and is registered under the
    /// order's id.
    /// </summary>
    public void RegisterModifyTask(ResOrderBase order)
    {
        if (order == null)
        {
            Debug.LogError("Add ResOrderBase = null");
            return;
        }

        for (ushort index = 0; index < order.needhandleRes.Count; index++)
        {
            var info = order.needhandleRes[index] as ResInfo;
            TaskBase task = null;
            // Items of type DecompressTask get a DecompressTask built from their Zipinfo.
            switch (info.taskType)
            {
                case TaskType.WWWLoadTask:
                    break;
                case TaskType.DecompressTask:
                    task = new DecompressTask(info as Zipinfo);
                    break;

            }
            task.tag = info.Tag;
            task.CreatorID = order.CreatorID;
            RegisterTask(order.id, task);
        }
    }
}
