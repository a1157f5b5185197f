/*
 * Runs load orders, one at a time per creator id. handleOrder files each order in orderTree under
 * its CreatorID, makes a WWWLoadTask per resource and sends 6001 to register them, plus 6002 to
 * start them when autoStartTask is set. Finished tasks return as 18062, which ResourceTaskCtrl
 * sends for load tasks. UpdateOrder hands the data to the resource and broadcasts the order's
 * update ids; after the last task it also sends the finish ids and 18026 before dropping the
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// 完成各个任务请求解析与组装中
/// </summary>
public class ResLoadOrderCtrl : OrderController
{

   
   

    void Awake()
    {
        msgids = new ushort[]{
           18055,
           18056,
           18059,
           18057,
           18058,
           18062,
           18060,
           18061

         };

        RegisterSelf(this, msgids);
        ConvertInstance();

    }

    public override bool HandleMessage(MessageBase msg)
    {

        switch (msg.msgID)
        {
            case 18055:
                {


                }
                break;
            case 18056:
                {
                    var cmsg = msg as StringMessage;
                    // Start, pause and stop (18056, 18058, 18057) forward the order's task as
                    // 6002, 6003 and 6004; an unknown creator id is ignored.
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        var sendmsg = new ObjectMessage(6002, tasks[orderTree[cmsg.value].id]);
                        SendMsg(sendmsg);
                    }


                }
                break;
            case 18058:
                {
                    var cmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        var sendmsg = new ObjectMessage(6003, tasks[orderTree[cmsg.value].id]);
                        SendMsg(sendmsg);
                    }
                }
                break;
            case 18057:
                {
                    var cmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        var sendmsg = new ObjectMessage(6004, tasks[orderTree[cmsg.value].id]);
                        SendMsg(sendmsg);
                    }
                }
                break;
            case 18062:
                {
                    var cmsg = msg as ObjectMessage;
                    var task = cmsg.value as ResTask;
                    UpdateOrder(task);
                }
                break;
            case 18060:
                {
                    // An id whose order has finished, or never came, has nothing to dispose.
                    var cmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(cmsg.value))
                    {
                        DisposeOrder(cmsg.value);
                    }

                }
                break;
            case 18059:
                {
                    // 6006 makes ResourceTaskCtrl stop every task before deleteAlldata runs.
                    SendMsg(new MessageBase(6006)); //停止所有任务
                    deleteAlldata();


                }
                break;
            case 18061:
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
            // An order is refused while one with the same creator id is in orderTree.
            if (orderTree.ContainsKey(preAssignOrder.CreatorID))
            {
                Debug.Log(preAssignOrder.CreatorID);
                Debug.LogError("每一个订单链中的订单，只允许按顺序单个处理");
                return;
            }

            orderTree.Add(preAssignOrder.CreatorID, preAssignOrder);


            //生成任务并发送
            RegisterLoadTask(preAssignOrder as ResOrderBase);
           
            // Reads the tasks that RegisterLoadTask just stored under this order's id.
            var CreateTaskmsg = new ObjectMessage(6001, tasks[preAssignOrder.id]);
            SendMsg(CreateTaskmsg);

            if (preAssignOrder.autoStartTask)
            {
                var startTaskmsg = new ObjectMessage(6002, tasks[preAssignOrder.id]);
                Debug.Log("autostart  " + preAssignOrder.CreatorID);
                SendMsg(startTaskmsg);
            }
        
    }

    void DisposeOrder(string creatorID)
    {
        Debug.Log("DisposeOrder = " + creatorID);
        // The order is looked up again by its own CreatorID, which is the key it was filed under,
        // so both lookups hit the same entry; 18027 then announces the creator id.
        var fileorder = orderTree[creatorID] as ResLoadOrder;
        UnRegisterOrder(orderTree[fileorder.CreatorID], true);
        var finishmsg = new StringMessage(18027, fileorder.CreatorID);
        SendMsg(finishmsg);
    }

    void UpdateOrder(ResTask donetask)
    {


        //收到任务完成消息
        //根据creatorid找到订单，根据original发送对应的MSG并且删除订单中该文件的iteminfo
        string key = donetask.CreatorID;
        // A task whose creator id has no order, such as one disposed meanwhile, is ignored.
        if (orderTree.ContainsKey(key))
        {
            ResLoadOrder order = orderTree[key] as ResLoadOrder;
            //找出对应资源文件
            InfoBase resinfo = order.getInfo(donetask.resid) as ResloadInfo;
             (resinfo as IHandleInfoData).handleData(((donetask as ResLoadTask).data)); 
            // The task's data has already been handed to its resource item; each update id now
            // gets that item, and the item is dropped from the order's pending list.
            List<ushort> msglist = order.updateOrderTargetMsgID;
            for (int i = 0; i < msglist.Count; i++)
            {

                var updatemsg = new ObjectMessage(msglist[i], resinfo); //发送消息以改变对象
                SendMsg(updatemsg);

                 order.deleteHandleRes(resinfo);//移除引用资源并添加到工单列表
            }

            // next is read before UnRegisterTask drops the task; null marks the order's last task.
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


                // 18026 tells listeners the order is done, after its own finish ids.
                var finishmsg = new ObjectMessage(18026, order);
                SendMsg(finishmsg);
            }


        }
    }

    public void RegisterLoadTask(ResOrderBase order)
    {
        if (order == null)
        {
            Debug.LogError("Add ResOrderBase = null");
            return;
        }

        // One task per resource; only WWWLoadTask is mapped to a task class here, and each task is
        // tagged with the resource's Tag and the order's creator id.
        for (ushort index = 0; index < order.needhandleRes.Count; index++)
        {
            var info = order.needhandleRes[index] as ResInfo;
            TaskBase task = null;
            switch (info.taskType)
            {
                case TaskType.WWWLoadTask:
                    task = new WWWLoadTask(info);
                    break;

            }
            task.tag = info.Tag;
            task.CreatorID = order.CreatorID;
            RegisterTask(order.id, task);
        }
    }
}
