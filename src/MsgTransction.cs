using System;
using System.Collections.Generic;

/// <summary>
/// A queue of messages sent in order by Start, unless a check in onCheck clears allow
/// (e.g. to hand the queue to a confirm tip instead).
/// </summary>
public class MsgTransction
{
    public List<MessageBase> messageQueen = new List<MessageBase>();
    public bool allow = true;
    public Action onCheck;

    public void AddMessage(params MessageBase[] msgs)
    {
        messageQueen.AddRange(msgs);
    }

    public void Start()
    {
        allow = true;
        if (onCheck != null)
        {
            onCheck();
        }
        if (!allow)
        {
            return;
        }
        for (int i = 0; i < messageQueen.Count; i++)
        {
            MessageCenter.Instance.SendMsg(messageQueen[i]);
        }
    }
}
