/*
 * Holds at most one user widget per UserType, keyed by its int value, and routes messages. UserMsg
 * messages are handled by this manager and others go to MessageCenter. Handler errors are reposted
 * as RESP_USER_EXCEPTION messages.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// *管理用户信息相关的所有消息
/// </summary>
public class UserInfoManager : MsgManagerBase<UserInfoManager> 
{
    //所有的userinfo组件
    private Dictionary<int, UserWidgetBase> userwidgets = new Dictionary<int, UserWidgetBase>();

    public void SendMsg(MessageBase msg)
    {
        //消息为UserMsg 类型，直接让本管理器处理
        if (msg.getMessageID() == MessageID.UserMsg)
        {
            HandleMessage(msg);
        }
        else//否则传递给消息中心
        {
            MessageCenter.Instance.SendMsg(msg);
        }
    }
    ///专门处理管理器的异常消息，抛出消息
    public override bool HandleError(MessageException me)
    {
        SendMsg(new ObjectMessage(MessageConst.RESP_USER_EXCEPTION, me));
        return base.HandleError(me);
    }
    public void RegisterUserWidget(UserWidgetBase uwb)
    {
        // A duplicate type only logs a warning; the first widget stays.
        if (!userwidgets.ContainsKey((int)uwb.type))
        {
            userwidgets.Add((int)uwb.type, uwb);
        }else
        {
            Debug.LogWarning("The UserWidget already register! "+uwb.type);
        }
    }
    public void UnRegisterUserWidget(UserWidgetBase uwb)
    {
        // Removal is by type alone, so the widget stored under that type is removed even if it is
        // another instance.
        if (userwidgets.ContainsKey((int)uwb.type))
        {
            userwidgets.Remove((int)uwb.type);
        }
        else
        {
            Debug.LogError("The UserWidget already unregister!"+uwb.type);
        }
    }
    public UserWidgetBase GetUserWidget(int type)
    {
        if(userwidgets.ContainsKey(type))
        {
            return userwidgets[type];
        }
        else
        {
            return null;
        }
    }
}
