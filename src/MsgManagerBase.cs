using UnityEngine;

/// <summary>
/// What MessageCenter needs of every manager, whatever its T.
/// </summary>
public interface IMsgManager
{
    void Update();
    bool HandleMessage(MessageBase msg);
    bool HandleError(MessageException me);
}

/// <summary>
/// Base of the managers. All of them work on the one listener table kept by MessageCenter;
/// the band of a message only decides whose HandleError gets its exceptions.
/// Each manager declares its own SendMsg.
/// </summary>
public class MsgManagerBase<T> : Singleton<T>, IMsgManager where T : class, new()
{
    public MsgManagerBase()
    {
        // never touch X.Instance here: Singleton sets it only after construction
        MessageCenter.AddManager(this);
        init();
    }

    public virtual void init()
    {
    }

    // called every frame by MessageCenter.Update
    public virtual void Update()
    {
    }

    public void RegisterMessage(IMessageListener listener, params ushort[] msgids)
    {
        MessageCenter.Register(listener, msgids);
    }

    public void UnRegisterMessage(IMessageListener listener, params ushort[] msgids)
    {
        MessageCenter.UnRegister(listener, msgids);
    }

    public MessageNodeBase GetMessageNode(ushort msgid, IMessageListener listener)
    {
        return MessageCenter.GetNode(msgid, listener);
    }

    /// <summary>
    /// Sends msg to its listeners now; exceptions go to this manager's HandleError.
    /// </summary>
    public bool HandleMessage(MessageBase msg)
    {
        return MessageCenter.Dispatch(msg, this);
    }

    /// <summary>
    /// true lets the dispatch go on to the next listener.
    /// </summary>
    public virtual bool HandleError(MessageException me)
    {
        MessageBase m = me.errorentry != null ? me.errorentry.errormsg : null;
        Debug.LogError(GetType().Name + " error on " + m + ": " + me);
        return true;
    }
}
