/*
 * Holds the current user record and answers requests about it that arrive as bus messages. Awake
 * subscribes to its ids. 18118 loads the last stored user from the database, 18121 writes a fixed
 * "admin" user, 18122 deletes it, and 18124 returns it through a callback. The record sits both in
 * curUserBean and in a DataBase wrapper named "userbean". The only-wifi flag is mirrored to
 * PlayerPrefs under the user's unionid followed by "ONLYWIFI".
 */
using UnityEngine;
using System;
using SimpleSQL;
using LitJson;


public class AdminUserDataController : DataControllerBase
{
    DataBase data;


    //userinfobean
    private UserInfoBean curUserBean;
    private void Awake()
    {
        msgids = new ushort[]{
            18118
            ,18121
            ,18122
            ,18123
            ,18119
            ,18124
            ,18126
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }


    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 18118:
                initUserInfo();
                break;
            case 18121:
                saveUserInfo();
                // The subscription to config switches lasts only while a saved user exists,
                // because 18122 removes it again; the user type (0 for this admin bean) is then
                // sent on, wrapped in message 24008.
                RegisterSelf(this, new ushort[] { OpCode.CMD_Systemconfigdataswitch });
                SendMsg(new ContextMessage(24008, new IntegerMessage(24004, curUserBean.type)));
                break;
            case 18122:
                clearCurUserInfo();
                UnRegisterSelf(this, new ushort[] { OpCode.CMD_Systemconfigdataswitch });
                break;
            case 18123:
                break;
            case 18124:
                EventMessage eventmsg = msg as EventMessage;
                // Assumes datas has at least one slot; returns the current user bean, null when
                // none is stored, to the caller's callback.
                eventmsg.datas[0] = data != null ? data.Value : null;
                eventmsg.callback.Invoke(eventmsg.datas);
                break;
            case 18126:
                StringMessage stringmsg = msg as StringMessage;
                string setting = stringmsg.value;
                // Convert.ToInt32 parses the text, so "0" gives 0; text that is not a number
                // throws FormatException before anything is stored.
                curUserBean.isonlywifi = System.Convert.ToInt32(setting);
                PlayerPrefs.SetInt(curUserBean.unionid+"ONLYWIFI",curUserBean.isonlywifi);
                break;

            case OpCode.CMD_Systemconfigdataswitch:
                ObjectMessage pmsg = msg as ObjectMessage;
                PlayerPrefsBean value = pmsg.value as PlayerPrefsBean;
                Debug.LogWarning("SystemConfigDataSwitch");
                if (value.Key.Equals("OnlyWiFiDown"))
                {
                    curUserBean.isonlywifi = value.IntValue;
                    Debug.LogWarning("isonleywifi  setting = " + curUserBean.unionid + "ONLYWIFI");
                    PlayerPrefs.SetInt(curUserBean.unionid+"ONLYWIFI", curUserBean.isonlywifi);
                }
            break;
            default:
                break;
        }

        return true;
    }


    private void Start()
    {
    }

    private void Update()
    {
    }

    public void initUserInfo()
    {
        //userinfo 
        curUserBean = DBHelper.GetLastUser(0);


        if (curUserBean != null)
        {
            // Falls back to 1 when this user has no stored key yet, so only-wifi starts switched
            // on.
            curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid+"ONLYWIFI",1);
            data = new DataBase("userbean", curUserBean);
            SendMsg(new ObjectMessage(24005, curUserBean));
        }

    }

    private void saveUserInfo()
    {
        Debug.Log("saveUserinfo admin");
        // A new bean is built on every save, replacing whatever was loaded before; the key becomes
        // "adminONLYWIFI".
        curUserBean = new UserInfoBean();

        curUserBean.unionid = "admin";
        curUserBean.lastuser = 1;
        curUserBean.type = 0;
        curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid+"ONLYWIFI",1);
        DBHelper.CreateUserinfo(curUserBean);
        // Keeps the existing wrapper so that code already holding it sees the new bean.
        if (data != null)
        {
            data.Value = curUserBean;
        }
        else
        {
            data = new DataBase("userbean", curUserBean);
            Debug.Log("saveUserinfo curUserBean");
        }
        Debug.Log("saveUserinfo admin");
    }

    public void clearCurUserInfo()
    {
        // Requires a saved user, because data is dereferenced here; afterwards 18124 hands back
        // null.
        UserInfoBean mbean = data.Value as UserInfoBean;
        DBHelper.DelUserinfo(mbean.unionid);
        data.Value = null;
        data = null;
    }
}
