/*
 * Holds the guest user. A request reloads the last stored type-1 user; a change creates a fixed
 * guest record, stores it in the database and in the shared "userbean" DataBase holder, and
 * registers a download order for its head image. The finished image comes back as an update-done
 * message and is stored on the current bean. The only-WiFi setting is kept on the bean and in
 * PlayerPrefs under unionid plus "ONLYWIFI", defaulting to 1. The config switch message that also
 * sets it is listened to only between a change and a clean.
 */
using UnityEngine;

public class GuestUserDataController : DataControllerBase {

    /// <summary>
    /// Shared holder of the current user under the key "userbean". It stays null until a request
    /// finds a user or a change saves one.
    /// </summary>
    private DataBase data;
    private UserInfoBean curUserBean;

    void Awake()
    {
        msgids = new ushort[] {
            OpCode.CMD_Guestuserdatarequest,
            OpCode.CMD_Guestuserdatachange,
            OpCode.CMD_Guestuserdataclean,
            OpCode.CMD_Guestuserdatarefresh,
            18108,
            OpCode.CMD_Guestuserdataget,
            OpCode.CMD_GuestUserdataupdate,
            OpCode.CMD_Guestuserdataupdatedone
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        #region userdata
        switch (msg.msgID)
        {
            case OpCode.CMD_Guestuserdatarequest:
                initUserInfo();
                break;
            case OpCode.CMD_Guestuserdatachange:
                saveUserInfo();
                RegisterSelf(this,new ushort[] { OpCode.CMD_Systemconfigdataswitch});
                // The wifi-only reply carries the user's type, which saveUserInfo has just set to
                // 1.
                SendMsg(new ContextMessage(OpCode.CMD_PacketresdataOnlywifi, new IntegerMessage(OpCode.CMD_PacketresdataOnlywifi_ResultNet,curUserBean.type)));
                break;
            case OpCode.CMD_Guestuserdataclean:
                clearCurUserInfo();
                UnRegisterSelf(this, new ushort[] { OpCode.CMD_Systemconfigdataswitch });
                break;
            case OpCode.CMD_Guestuserdatarefresh:
                break;
            case OpCode.CMD_Guestuserdataget:
                EventMessage getevent = msg as EventMessage;
                // The reply overwrites the request's first slot with the stored user, null when
                // there is none, and sends the same array back.
                getevent.datas[0] = data != null ? data.Value : null;
                getevent.callback(getevent.datas);
                break;
            case OpCode.CMD_GuestUserdataupdate:
                StringMessage updateinfo = msg as StringMessage;
                string setting = updateinfo.value;
                // Convert.ToInt32 turns "0" or "1" into the number, turns a null string into 0 and
                // throws on non-numeric text. For a user saved by saveUserInfo, the key is
                // "guestONLYWIFI".
                curUserBean.isonlywifi = System.Convert.ToInt32(setting);
                Debug.LogWarning("isonleywifi  setting = " + setting);
                PlayerPrefs.SetInt(curUserBean.unionid+"ONLYWIFI", curUserBean.isonlywifi);
                break;
            case OpCode.CMD_Systemconfigdataswitch:
                ObjectMessage objinfo = msg as ObjectMessage;
                PlayerPrefsBean bean = objinfo.value as PlayerPrefsBean;
                Debug.LogWarning("SystemConfigDataSwitch");
                // Only the OnlyWiFiDown key is acted on; other settings pass through unchanged.
                if (bean.Key.Equals("OnlyWiFiDown"))
                {
                    curUserBean.isonlywifi = bean.IntValue;
                    Debug.LogWarning("isonleywifi  setting = " +curUserBean.unionid + "ONLYWIFI");
                    PlayerPrefs.SetInt(curUserBean.unionid + "ONLYWIFI", curUserBean.isonlywifi);
                }
                break;
            case OpCode.CMD_Guestuserdataupdatedone:
                ObjectMessage obj = msg as ObjectMessage;
                ResloadInfo info = obj.value as ResloadInfo;
                // Only results whose Tag contains "@userhead" are taken as the head image.
                if (info.Tag.Contains("@userhead"))
                {
                    curUserBean.headImgTexture = info.data as Texture2D;
                }
                break;
            default:
                break;
        }
        #endregion
        return true;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void initUserInfo()
    {
        // The argument 1 is the type value saveUserInfo gives the guest user.
        curUserBean = DBHelper.GetLastUser(1);
        if (curUserBean != null)
        {
            // PlayerPrefs.GetInt returns the default 1 when no value was saved for this user.
            curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid+"ONLYWIFI", 1);
            data = new DataBase("userbean",curUserBean);
            SendMsg(new ObjectMessage(24005, curUserBean));
        }
    }
    private void saveUserInfo()
    {
        Debug.Log("saveUserinfo guestinfo");
        // Each change builds a new bean, so fields not set here, such as headimgurl, keep their
        // defaults.
        curUserBean = new UserInfoBean();
        curUserBean.unionid = "guest";
        curUserBean.lastuser = 1;
        curUserBean.type = 1;
        curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid + "ONLYWIFI", 1);
        
        DBHelper.CreateUserinfo(curUserBean);
        // The holder is reused when one exists, so anything holding data sees the new bean.
        if (data != null)
        {
            data.Value = curUserBean;
        }
        else
            data = new DataBase("userbean", curUserBean);
        Debug.Log("saveUserinfo guestinfo");
        CreateUserConfigdataOrder(curUserBean);
    }
    public void clearCurUserInfo()
    {
        // Requires data to have been set by initUserInfo or saveUserInfo beforehand.
        UserInfoBean bean = data.Value as UserInfoBean;
        DBHelper.DelUserinfo(bean.unionid);
        data.Value = null;
        data = null;
    }
    /// <summary>
    /// 创建 用户信息 下载 Order
    /// </summary>
    private StreamDataOrder CreateUserConfigdataOrder(UserInfoBean bean)
    {
        Debug.Log("CreateUserConfigdataOrder");
        StreamDataOrder order = new StreamDataOrder();
        // CreatorID is the object name plus "@icon". The order's results go to the update-done id,
        // which stores the head image, and to the refresh-position id.
        order.CreatorID = gameObject.name + "@icon";
        ResloadInfo info = new ResloadInfo();
        info.type = InfoType.TextureInfo;
        info.taskType = TaskType.StreamDataTask;
        info.url = bean.headimgurl;
        info.Tag += "@userhead";
        order.needhandleRes.Add(info);
        order.autoAssignTask = true;
        order.autoStartTask = true;
        order.updateOrderTargetMsgID.Add(OpCode.CMD_Guestuserdataupdatedone);
        order.updateOrderTargetMsgID.Add(OpCode.CMD_TargethandlerFreshposition);
        SendMsg(new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order));
        return order;
    }

}
