/// <summary>
/// Base of the net controllers (9000 band).
/// </summary>
public class NetControllerBase : MessageCenterListener
{
    public MessageNodeBase GetSelfNode(ushort msgid)
    {
        return MessageCenter.Instance.GetMessageNode(msgid, this);
    }

    // reported as ERROR_CENTER_HANDLENET_ERROR by MessageCenter
    public virtual void HandleError(MessageException e)
    {
        MessageCenter.Instance.HandleError(e);
    }
}
