using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the net controllers (9000 band).
/// </summary>
public class NetControllerBase : MonobehaviorListener
{
    public ushort[] msgids;

    public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = (this.msgids ?? new ushort[0]).Union(msgids).ToArray();
        MessageCenter.Instance.RegisterMessage(listener, msgids);
    }

    public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = (this.msgids ?? new ushort[0]).Except(msgids).ToArray();
        MessageCenter.Instance.UnRegisterMessage(listener, msgids);
    }

    public void SendMsg(MessageBase msg)
    {
        MessageCenter.Instance.SendMsg(msg);
    }

    public MessageNodeBase GetSelfNode(ushort msgid)
    {
        return MessageCenter.Instance.GetMessageNode(msgid, this);
    }

    // reported as ERROR_CENTER_HANDLENET_ERROR by MessageCenter
    public virtual void HandleError(MessageException e)
    {
        MessageCenter.Instance.HandleError(e);
    }

    void OnDestroy()
    {
        if (msgids != null)
        {
            UnRegisterSelf(this, msgids);
        }
    }
}
