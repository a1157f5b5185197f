using UnityEngine;
public  abstract class UserWidgetBase 
{
    public int logged = 0;
    public bool initialized = false;
    /// <summary>
    /// This is the key in UserInfoManager; changing it after registration leaves the widget under
    /// its old key.
    /// </summary>
    public UserType type;
    /// <summary>
    /// 提供顶层框架的初始化接口进行用户信息组件基类的初始化
    /// </summary>
    public abstract void init();
    /// <summary>
    /// 获取token
    /// </summary>
    public abstract void getToken();
    /// <summary>
    /// 请求用户数据
    /// </summary>
    public abstract void reqUserInfo();
    /// <summary>
    /// 登录接口
    /// </summary>
    public abstract void login();
    public abstract void loginlast(string refreshtoken);
    /// <summary>
    /// 登出接口
    /// </summary>
    public abstract void logout();
    /// <summary>
    /// 注册
    /// </summary>
    public abstract void logup();
    /// <summary>
    /// 提供对第三方服务获取数据的接口
    /// </summary>
    public abstract void getUserData(System.Action<object[]> onfinish, object data);
    /// <summary>
    /// 通知对第三方服务更新用户基础
    /// </summary>
    public abstract void UpdateUserSetting(string setting);

    /// <summary>
    /// Goes through UserInfoManager, so UserMsg messages are handled there.
    /// </summary>
    protected void SendMsg(MessageBase msg)
    {
        UserInfoManager.Instance.SendMsg(msg);
    }
}
