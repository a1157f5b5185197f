/// <summary>
/// Anything that can be registered for message ids.
/// </summary>
public interface IMessageListener
{
    // true lets the message go on to the next listener, false stops it
    bool HandleMessage(MessageBase msg);
    // higher runs first
    int MessagePriority();
}

/// <summary>
/// One entry of the listener table: a (msg id, listener) pair.
/// </summary>
public class MessageNodeBase
{
    public ushort msgid;
    public IMessageListener listener;
    public int priority;
    // set when the pair is unregistered, so a dispatch in progress skips it
    public bool removed;

    public MessageNodeBase(ushort msgid, IMessageListener listener)
    {
        this.msgid = msgid;
        this.listener = listener;
        priority = listener.MessagePriority();
    }
}
