/// <summary>
/// What a tip panel shows, and the messages its buttons send.
/// </summary>
public class TipsBean
{
    public int id;
    public string title = string.Empty;
    public string message = string.Empty;
    public string[] buttonNames = new string[] { "确定", "取消" };
    public MessageBase[] yesmsgs;
    public MessageBase[] nomsgs;
    // false hands the error to the sub-app instead of the general tip
    public bool isSystemCtrl = true;
}

/// <summary>
/// A tip for a MessageException; "yes" retries the failed message.
/// </summary>
public class ErrorTipsBean : TipsBean
{
    public MessageException messageException;

    public ErrorTipsBean(MessageException e)
    {
        messageException = e;
        title = TipString.errors.SYSTEM_WARNING;
        message = TipString.errors.SYSTEM_ERROR;
        if (e != null && e.errorentry != null && e.errorentry.errormsg != null)
        {
            yesmsgs = new MessageBase[] { e.errorentry.errormsg };
        }
    }
}
