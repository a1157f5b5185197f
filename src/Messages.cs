using System;
using System.Collections.Generic;

/// <summary>
/// A message: an id and, in the subclasses, a payload.
/// </summary>
public class MessageBase
{
    public const int MsgSpan = 3000;
    public ushort msgID;

    protected MessageBase()
    {
    }
    public MessageBase(ushort msgid)
    {
        msgID = msgid;
    }
    /// <summary>
    /// The band of the id: every band is MsgSpan wide, e.g. 18024 is DataMsg.
    /// </summary>
    public MessageID getMessageID()
    {
        return (MessageID)(msgID / MsgSpan * MsgSpan);
    }
    public override string ToString()
    {
        return GetType().Name + "(" + msgID + ")";
    }
}

public class ObjectMessage : MessageBase
{
    public object value;
    public ObjectMessage(ushort msgid, object value) : base(msgid)
    {
        this.value = value;
    }
}

public class StringMessage : MessageBase
{
    public string value;
    public StringMessage(ushort msgid, string value) : base(msgid)
    {
        this.value = value;
    }
}

public class IntegerMessage : MessageBase
{
    public int value;
    public IntegerMessage(ushort msgid, int value) : base(msgid)
    {
        this.value = value;
    }
}

/// <summary>
/// Request and reply: the handler fills datas and calls callback(datas).
/// </summary>
public class EventMessage : MessageBase
{
    public Action<object[]> callback;
    public object[] datas;
    public EventMessage(ushort msgid, Action<object[]> callback, params object[] datas) : base(msgid)
    {
        this.callback = callback;
        this.datas = datas;
    }
}

/// <summary>
/// Carries another message (e.g. 24008 wrapping 24004).
/// </summary>
public class ContextMessage : MessageBase
{
    public MessageBase value;
    public ContextMessage(ushort msgid, MessageBase value) : base(msgid)
    {
        this.value = value;
    }
}

/// <summary>
/// A request for a net controller: param goes out, the result comes back through callback.
/// </summary>
public class NetMessage : MessageBase
{
    public object param;
    public Action<object> callback;
    public NetMessage(ushort msgid, object param, Action<object> callback) : base(msgid)
    {
        this.param = param;
        this.callback = callback;
    }
}

/// <summary>
/// Asks for a load order for creatorID; when it finishes, each id in orderfinishMsgID is sent
/// with the order.
/// </summary>
public class OrderMessage : MessageBase
{
    public string creatorID;
    public ushort[] orderfinishMsgID;
    public OrderMessage(ushort msgid, string creatorID, params ushort[] orderfinishMsgID) : base(msgid)
    {
        this.creatorID = creatorID;
        this.orderfinishMsgID = orderfinishMsgID ?? new ushort[0];
    }
}
