using System;

/// <summary>
/// Thrown by a listener; the dispatch hands it to the HandleError of the message's band manager.
/// </summary>
public class MessageException : Exception
{
    public ErrorHandleEntry errorentry;

    public MessageException()
    {
    }
    public MessageException(string message) : base(message)
    {
    }
}

public class ErrorHandleEntry
{
    // the message whose handling failed
    public MessageBase errormsg;
    public MessageNodeBase errornode;
    // what failed, e.g. a task
    public object info;
    // which panel shows the tip
    public ErrorTipType tiptype;
}

public enum ErrorTipType
{
    dialogTip,
    customTip,
    notifyTip,
}

public enum ErrorPriority
{
    ignore,
    exception,
}
