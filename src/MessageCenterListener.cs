using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the controllers that register and send through MessageCenter (scene, net, error,
/// hot-update and purchase controllers): keeps the ids it registered and releases them on destroy.
/// </summary>
public class MessageCenterListener : MonobehaviorListener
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

    protected virtual void OnDestroy()
    {
        if (msgids != null)
        {
            UnRegisterSelf(this, msgids);
        }
    }
}
