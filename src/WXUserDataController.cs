/*
 * Holds the WX log-in user. A request reloads the last stored type-2 user and marks its token
 * invalid when it is too old; a change merges a new profile into the current bean, saves it and
 * registers a download order for its head image. Once a user is loaded or saved, the controller
 * also listens for the config switch and the two network ids, and a clean removes the user and
 * stops listening. The only-WiFi setting lives on the bean and in PlayerPrefs under unionid plus
 * "ONLYWIFI", defaulting to 1. Both network ids answer with message 24003.
 */
using UnityEngine;

public class WXUserDataController : DataControllerBase {

    /// <summary>
    /// Shared "userbean" holder, set by initUserInfo or saveUserInfo and cleared by
    /// clearCurUserInfo.
    /// </summary>
    private DataBase data;
    private UserInfoBean curUserBean;

    void Awake()
    {
        msgids = new ushort[] {
            OpCode.CMD_Wxuserdatarequest,
            OpCode.CMD_Wxuserdataclean,
            OpCode.CMD_Wxuserdatarefresh,
            OpCode.CMD_Wxuserdatachange,
            OpCode.CMD_Wxuserdataget,
            OpCode.CMD_Wxuserdataupdate,
            OpCode.CMD_Wxuserdataupdatedone
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        #region userdata
        switch (msg.msgID)
        {
            case OpCode.CMD_Wxuserdatarequest:
                initUserInfo();
                break;
            case OpCode.CMD_Wxuserdatachange:
                ObjectMessage msgobj = msg as ObjectMessage;
                UserInfoBean bean = msgobj.value as UserInfoBean;
                saveUserInfo(bean);
                // A new log-in gets the switch and network ids too, as a resumed user does.
                RegisterSelf(this, new ushort[] { OpCode.CMD_Systemconfigdataswitch,
                18078,
                OpCode.CMD_Systemconfigdatareachablewifi});
                break;
            case OpCode.CMD_Wxuserdataclean:
                clearCurUserInfo();
                // These ids are registered once a user is loaded or saved, so this undoes that
                // registration.
                UnRegisterSelf(this, new ushort[] { OpCode.CMD_Systemconfigdataswitch,
                18078,
                OpCode.CMD_Systemconfigdatareachablewifi});
                break;
            case OpCode.CMD_Wxuserdatarefresh:
                break;
            case OpCode.CMD_Wxuserdataupdate:
                StringMessage updateinfo = msg as StringMessage;
                string setting = updateinfo.value;
                // Convert.ToInt32 gives 0 for a null string and throws on non-numeric text.
                curUserBean.isonlywifi = System.Convert.ToInt32(setting);
                Debug.LogWarning("isonleywifi  setting = " + setting);
                PlayerPrefs.SetInt(curUserBean.unionid+"ONLYWIFI", curUserBean.isonlywifi);
                break;
            case OpCode.CMD_Systemconfigdataswitch:
                ObjectMessage objinfo = msg as ObjectMessage;
                PlayerPrefsBean prefsbean = objinfo.value as PlayerPrefsBean;
                Debug.LogWarning("SystemConfigDataSwitch");
                if (prefsbean.Key.Equals("OnlyWiFiDown"))
                {
                    // Only the OnlyWiFiDown key changes the bean and PlayerPrefs.
                    curUserBean.isonlywifi = prefsbean.IntValue;
                    Debug.LogWarning("isonleywifi  setting = " + curUserBean.unionid + "ONLYWIFI");
                    PlayerPrefs.SetInt(curUserBean.unionid + "ONLYWIFI", curUserBean.isonlywifi);
                }
                break;
            case OpCode.CMD_Wxuserdataupdatedone:
                ObjectMessage obj = msg as ObjectMessage;
                ResloadInfo info = obj.value as ResloadInfo;
                if (info.Tag.Contains("@userhead"))
                {
                    // The "@userhead" marker is the one CreateUserConfigdataOrder appends to the
                    // head image request.
                    curUserBean.headImgTexture = info.data as Texture2D;
                }
                break;
            case OpCode.CMD_Wxuserdataget:
                EventMessage getevent = msg as EventMessage;
                // data is set only by initUserInfo or saveUserInfo; before either runs there is no
                // user to send.
                getevent.datas[0] = data != null ? data.Value : null;
                getevent.callback(getevent.datas);
                break;
            case OpCode.CMD_Systemconfigdatareachablewifi:
            case 18078:
                SendMsg(new MessageBase(24003));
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
        // The argument 2 is the type value saveUserInfo gives a WX user.
        curUserBean = DBHelper.GetLastUser(2);
        if (curUserBean != null)
        {
            Debug.Log("curUserBean != null");
            curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid+"ONLYWIFI", 1);
            try
            {
                // lasttime holds seconds since the Unix epoch as text. Example: with a stored
                // "1000" and now at 1000 + TOKEN_EXPIRED_TIME seconds, the difference equals the
                // limit, so the token is marked invalid; one second less leaves tokenexpired as
                // loaded.
                double lasttime = double.Parse(curUserBean.lasttime);
                if (((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds - lasttime) >= ExtConfig.TOKEN_EXPIRED_TIME)
                {
                    curUserBean.tokenexpired = (int)WXTokenState.Invalid;
                }
            }
            catch (System.Exception e)
            {
                // A null or unparsable lasttime also marks the token invalid.
                curUserBean.tokenexpired = (int)WXTokenState.Invalid;
            }
            data = new DataBase("userbean",curUserBean);
            RegisterSelf(this, new ushort[] { OpCode.CMD_Systemconfigdataswitch ,
                18078,
            OpCode.CMD_Systemconfigdatareachablewifi});
            SendMsg(new ObjectMessage(24005, curUserBean));
        }
    }

    private void saveUserInfo(UserInfoBean userbean)
    {
        // The current bean is reused, and clearCurUserInfo leaves it in place, so fields not
        // copied below keep their earlier values.
        if (curUserBean == null)
        {
            curUserBean = new UserInfoBean();
        }
        // The token and lasttime are copied only when the refresh token is non-empty; a profile
        // without one keeps the stored token and time.
        if (!string.IsNullOrEmpty(userbean.refreshtoken))
        {
            curUserBean.refreshtoken = userbean.refreshtoken;
            curUserBean.lasttime = userbean.lasttime;
        }
        curUserBean.username = userbean.username;
        curUserBean.unionid = userbean.unionid;
        curUserBean.headimgurl = userbean.headimgurl;
        curUserBean.Country = userbean.Country;
        curUserBean.Sex = userbean.Sex;
        curUserBean.Province = userbean.Province;
        curUserBean.lastuser = 1;
        // Saving resets tokenexpired to 0, marks the bean as the last user and sets type 2, which
        // initUserInfo later asks the database for.
        curUserBean.tokenexpired = 0;
        curUserBean.type = 2;
        curUserBean.Privilege = userbean.Privilege;
        curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid + "ONLYWIFI", 1);
        // The holder is updated in place when it exists, so anything holding it sees the new bean.
        if (data != null) {
            data.Value = curUserBean;
        }
        else
            data =new DataBase("userbean", curUserBean);
        DBHelper.CreateUserinfo(curUserBean);
        CreateUserConfigdataOrder(curUserBean);
    }

    public void clearCurUserInfo()
    {
        // With no user held, clean does nothing, so repeated cleans have no further effect.
        if (data == null)
            return;
        UserInfoBean bean = data.Value as UserInfoBean;
        DBHelper.DelUserinfo(bean.unionid);
        data.Value = null;
        data = null;
    }
    /// <summary>
    /// 创建 用户信息 下载 Order
    /// </summary>
    private ResLoadOrder CreateUserConfigdataOrder(UserInfoBean bean)
    {
        Debug.Log("CreateUserConfigdataOrder");
        Debug.Log("CreateUserConfigdataOrder\n bean.Headimgurl="+bean.headimgurl);
        ResLoadOrder order = new ResLoadOrder();
        order.CreatorID = gameObject.name + "@icon";
        ResloadInfo info = new ResloadInfo();
        // The head image URL goes into path and no task type is set, unlike the guest controller's
        // StreamDataOrder, which uses url and StreamDataTask.
        info.path = bean.headimgurl;
        info.Tag += "@userhead";
        info.type = InfoType.TextureInfo;
        order.needhandleRes.Add(info);
        order.autoAssignTask = true;
        order.autoStartTask = true;
        // The loaded image comes back under Wxuserdataupdatedone, which stores it as
        // headImgTexture.
        order.updateOrderTargetMsgID.Add(OpCode.CMD_Wxuserdataupdatedone);
        order.updateOrderTargetMsgID.Add(OpCode.CMD_TargethandlerFreshposition);
        SendMsg(new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order));
        return order;
    }

}
