/*
 * Base for user-info controllers. It registers message ids with UserInfoManager and keeps them in
 * msgids so that OnDestroy can unregister them. It also builds or fetches user widgets and sends
 * messages through that manager.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 提供事件注册Handle方法进行消息处理
/// </summary>
public class UserControllerBase : MonobehaviorListener
{
    public ushort[] msgids;

    public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = this.msgids.Union(msgids).ToArray();
        UserInfoManager.Instance.RegisterMessage(listener, msgids);
    }

    public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = this.msgids.Except(msgids).ToArray();
        UserInfoManager.Instance.UnRegisterMessage(listener, msgids);

    }
    /// <summary>
    /// The widget is registered before init. A second widget of an already registered type is not
    /// stored, but it is still initialized and returned.
    /// </summary>
    public UserWidgetBase CreateUserWidget(UserType type)
    {
        //创建具体的组件
        UserWidgetBase uw = UserWidgetFactory.Create(type);
        //注册到具体的userInfoManager
        UserInfoManager.Instance.RegisterUserWidget(uw);
        //进行初始化
        uw.init();
        return uw;
    }
    public UserWidgetBase GetUserWidget(int type)
    {
        return UserInfoManager.Instance.GetUserWidget(type);
    }
    private void OnDestroy()
    {
        if (msgids != null)
        {
            UnRegisterSelf(this, msgids);
        }
    }

    public void SendMsg(MessageBase msg)
    {
        UserInfoManager.Instance.SendMsg(msg);
    }
    public override int MessagePriority()
    {
        return 500;
    }
}
