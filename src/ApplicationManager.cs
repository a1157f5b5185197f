/*
 * Routes application-band messages to this manager's own HandleMessage and passes all other
 * messages to MessageCenter. Errors are re-sent as application errors.
 */
using QUAROVEL;

/// <summary>
/// Manager of the application band (27000-29999).
/// </summary>
public class ApplicationManager : MsgManagerBase<ApplicationManager>
{
    public void SendMsg(MessageBase msg)
    {
        if (msg.getMessageID() == MessageID.AppMsg)
        {
            HandleMessage(msg);
        }
        else
        {
            MessageCenter.Instance.SendMsg(msg);
        }
    }

    public override bool HandleError(MessageException me)
    {
        // Reported first; the base handler then decides whether dispatch goes on.
        SendMsg(new ObjectMessage(MsgIDs.ERROR_CENTER_HANDLEAPPLICATION_ERROR, me));
        return base.HandleError(me);
    }
}
