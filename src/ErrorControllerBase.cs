using UnityEngine;
using QUAROVEL;

/// <summary>
/// Base of the error centre. Besides the subclass's ids it listens for SHOW_TIP and passes the
/// tip to the panel its tip type names.
/// </summary>
public class ErrorControllerBase : MessageCenterListener
{
    private TipDispatcher tipDispatcher;

    public new void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        base.RegisterSelf(listener, msgids);
        if (tipDispatcher == null)
        {
            tipDispatcher = new TipDispatcher();
            MessageCenter.Instance.RegisterMessage(tipDispatcher, MsgIDs.SHOW_TIP);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (tipDispatcher != null)
        {
            MessageCenter.Instance.UnRegisterMessage(tipDispatcher, MsgIDs.SHOW_TIP);
            tipDispatcher = null;
        }
    }

    /// <summary>
    /// SHOW_TIP: dialog tips go to DialogTipUI (15004), custom tips to CustomTipsUI (15005),
    /// notify tips to NotifyTipsUI (MSG_UI_SHOW_CANCEL).
    /// </summary>
    private class TipDispatcher : IMessageListener
    {
        public bool HandleMessage(MessageBase msg)
        {
            ObjectMessage om = msg as ObjectMessage;
            TipsBean bean = om == null ? null : om.value as TipsBean;
            if (bean == null)
            {
                Debug.LogError("SHOW_TIP without a TipsBean");
                return true;
            }
            ushort id = MessageConst.MSG_UI_SHOW_TIP;
            ErrorTipsBean errorbean = bean as ErrorTipsBean;
            if (errorbean != null && errorbean.messageException != null && errorbean.messageException.errorentry != null)
            {
                switch (errorbean.messageException.errorentry.tiptype)
                {
                    case ErrorTipType.customTip:
                        id = 15005;
                        break;
                    case ErrorTipType.notifyTip:
                        id = MessageConst.MSG_UI_SHOW_CANCEL;
                        break;
                }
            }
            MessageCenter.Instance.SendMsg(new ObjectMessage(id, bean));
            return true;
        }

        public int MessagePriority()
        {
            return 0;
        }
    }
}
