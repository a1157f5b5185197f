using UnityEngine;
using QUAROVEL;

/// <summary>
/// Takes every "add order" message (18024 and its aliases) and hands the order to the controller
/// of its type; when an order finishes, hands on its next order.
/// </summary>
public class OrderDispatchCtrl : DataControllerBase
{
    ushort[] addOrderIds;
    ushort[] finishIds;
    // Orders sent while another order is being finished (e.g. the install order sent from the
    // ver file order's 6020) would meet their CreatorID still live: they go out on the next frame.
    System.Collections.Generic.List<OrderBase> pending = new System.Collections.Generic.List<OrderBase>();

    void Awake()
    {
        addOrderIds = new ushort[]{
            18024,
            MessageConst.CMD_RES_PRELOAD_RES,
            MessageConst.MSG_RES_NEWORDER,
            MessageConst.REQ_DATAM_CHREATEORDER,
            OpCode.CMD_DowmloadControllerRegisterOrder
        };
        finishIds = new ushort[]{
            18026,  //load and decompress orders
            MsgIDs.RESDOWNLOAD_ORDER_FINISHED   //download and stream orders
        };
        msgids = new ushort[0];
        RegisterSelf(this, addOrderIds);
        RegisterSelf(this, finishIds);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        // The ids are compared in a list, as some of them may share a value.
        if (System.Array.IndexOf(addOrderIds, msg.msgID) >= 0)
        {
            ObjectMessage cmsg = msg as ObjectMessage;
            if (cmsg != null)
                dispatchOrder(cmsg.value as OrderBase);
        }
        else if (System.Array.IndexOf(finishIds, msg.msgID) >= 0)
        {
            ObjectMessage cmsg = msg as ObjectMessage;
            OrderBase order = cmsg == null ? null : cmsg.value as OrderBase;
            // The finished order is already unregistered, so a next order with the same
            // CreatorID is accepted.
            if (order != null && order.next != null)
            {
                dispatchOrder(order.next);
            }
        }
        return true;
    }

    void Update()
    {
        if (pending.Count == 0) return;
        OrderBase[] due = pending.ToArray();
        pending.Clear();
        for (int i = 0; i < due.Length; i++) sendOrder(due[i]);
    }

    public void dispatchOrder(OrderBase order)
    {
        if (order == null)
        {
            Debug.LogError("add order = null");
            return;
        }
        pending.Add(order);
    }

    void sendOrder(OrderBase order)
    {
        ushort handleid;
        switch (order.type)
        {
            case OrderType.ResLoadOrder:
                handleid = 18061;
                break;
            case OrderType.ResModifyOrder:
                handleid = 18071;
                break;
            case OrderType.downloadResOrder:
                handleid = MsgIDs.RESDOWNLOAD_HANDLE_ORDER;
                break;
            case OrderType.StreamDataOrder:
                handleid = MsgIDs.STREAMRESDOWNLOAD_HANDLE_ORDER;
                break;
            default:
                Debug.LogError("unknown order type " + order.type + " of " + order.CreatorID);
                return;
        }
        Debug.Log("dispatch order " + order.CreatorID + " " + order.type);
        SendMsg(new ObjectMessage(handleid, order));
    }
}
