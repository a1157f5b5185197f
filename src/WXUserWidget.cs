/*
 * WeChat user backend. init registers the app id with Android, requests stored WeChat user data
 * and asks whether WeChat is installed; that answer and, later, the auth code both arrive through
 * receiveCode. A code goes through RequsetWX to an access token and then to the user info, which
 * saveUserinfo stores as a UserInfoBean while the login is reported to the controller as a 24008
 * context message. loginlast and reqUserInfo take the refresh token path instead, and each reply
 * replaces refreshtoken with the newest token. All network and data work is done by message sends
 * whose callbacks receive the parsed response lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WXUserWidget : UserWidgetBase {
    /// <summary>
    /// Set only by receiveCode; login does nothing until an INSTALL answer arrives.
    /// </summary>
    bool isinstalled;

    string wxcode = "YOUR_WX_AUTH_CODE";
    string tokenrefresh = "YOUR_WX_REFRESH_TOKEN";

    /// <summary>
    /// Latest refresh token; saveUserinfo copies it into the bean only when it is not empty.
    /// </summary>
    string refreshtoken = string.Empty;
    /// <summary>
    /// Seconds since the Unix epoch as a string, recorded by each saveUserinfo call.
    /// </summary>
    string tokenReqtime = string.Empty;

    public WXUserWidget() {
        type = UserType.ThirdPartyUser;
    }

    public override void init() {
        initWeChatLogin();
        SendMsg(new MessageBase(OpCode.CMD_Wxuserdatarequest));
        isInstallWeChat();
        initialized = true;

    }

    public override void loginlast(string refreshtoken) {
        loglastWX(refreshtoken);

    }

    public override void getToken() {
        SendMsg(new NetMessage(MessageConst.CMD_NET_REQ_ACCESS_TOKEN_WX_SUCCESS, wxcode, (data) => {
            // For each token in the reply, the stored user bean is fetched and its refresh token
            // is set in memory, along with the refreshtoken field.
            foreach(ResponseBean.wxAccessTokenBean tokenbean in (data as List<ResponseBean.wxAccessTokenBean>)) {
                EventMessage block = new EventMessage(OpCode.CMD_Wxuserdataget, (object[] datas) => {
                    UserInfoBean userinfo = datas[0] as UserInfoBean;
                    refreshtoken = tokenbean.refresh_token;
                    userinfo.refreshtoken = tokenbean.refresh_token;
                }, new object[1]);
                SendMsg(block);
            }
        }));
    }

    public override void UpdateUserSetting(string setting) {
        SendMsg(new StringMessage(OpCode.CMD_Wxuserdataupdate, setting));
    }

    public override void reqUserInfo() {
        if(string.IsNullOrEmpty(refreshtoken)) {
            return; //如果空了就跳过
        }
        // The refresh reply's new refresh token replaces the stored one before the user info
        // request goes out with its access token and openid.
        SendMsg(new NetMessage(MessageConst.CMD_NET_REFRESH_TOKEN_WX, refreshtoken, (data) => {
            foreach(ResponseBean.refreshTokenBean tokenbean in (data as List<ResponseBean.refreshTokenBean>)) {
                RequestBean.wxreqUserInfo body = new RequestBean.wxreqUserInfo();
                body.access_token = tokenbean.access_token;
                body.openid = tokenbean.openid;
                refreshtoken = tokenbean.refresh_token;
                SendMsg(new NetMessage(MessageConst.CMD_NET_REQ_USERINFO_WX, body, (userdata) => {
                    foreach(ResponseBean.wxreqUserInfoBean userinfodata in (userdata as List<ResponseBean.wxreqUserInfoBean>)) {
                        saveUserinfo(userinfodata);
                    }
                }));
            }
        }));
    }

    public override void login() {
        // Without a confirmed install, login sends nothing and reports nothing.
        if(isinstalled) {
            WeChatLogin();
        }
    }

    public override void logout() {
        SendMsg(new MessageBase(OpCode.CMD_Wxuserdataclean));
    }

    public override void logup() {
    }


    public override void getUserData(Action<object[]> onfinish, object userdata) {
        SendMsg(new EventMessage(OpCode.CMD_Wxuserdataget, onfinish, userdata));
    }


    void initWeChatLogin() {
        AndroidHelper.initWeChat(ExtConfig.WX_APPID);
    }



    void isInstallWeChat() {
        Debug.Log("isInstallWeChat");
        AndroidHelper.isInstallWeChat();
    }


    public void receiveCode(string code) {
        Debug.Log(code);

        // Install answers share this entry with auth results: NOT_INSTALL and INSTALL set
        // isinstalled, each ERR_ code sends PROGRAM_LOGIN, and any other non-empty string is taken
        // as an auth code.
        if(code.Equals("NOT_INSTALL")) {
            isinstalled = false;
        } else if(code.Equals("INSTALL")) {//已安装
            isinstalled = true;
            // Appends ThirdPartyUser to the stored list, for example GuestUser becomes GuestUser
            // and ThirdPartyUser; the array is rebuilt through a List because arrays are fixed
            // size.
            DataBase db = new DataBase("usertypelist");
            List<UserType> usertypes = new List<UserType>();
            usertypes.AddRange(db.Value as UserType[]);
            usertypes.Add(UserType.ThirdPartyUser);
            db.Value = usertypes.ToArray();
            SendMsg(new IntegerMessage(15049, 2));
        } else if(code.Equals("ERR_AUTH_DENIED")) {//拒绝授权

            SendMsg(new MessageBase(QUAROVEL.MsgIDs.PROGRAM_LOGIN));
        } else if(code.Equals("ERR_USER_CANCEL")) {//取消授权

            SendMsg(new MessageBase(QUAROVEL.MsgIDs.PROGRAM_LOGIN));
        } else if(code.Equals("ERR_SENT_FAILED")) {//发送失败

            SendMsg(new MessageBase(QUAROVEL.MsgIDs.PROGRAM_LOGIN));
        } else if(code.Equals("ERR_BAN")) {

            SendMsg(new MessageBase(QUAROVEL.MsgIDs.PROGRAM_LOGIN));
        } else if(code.Equals("ERR_COMM")) {

            SendMsg(new MessageBase(QUAROVEL.MsgIDs.PROGRAM_LOGIN));
        } else if(code.Equals("ERR_UNSUPPORT")) {

            SendMsg(new MessageBase(QUAROVEL.MsgIDs.PROGRAM_LOGIN));
        } else if(code.Equals("") == false && code != null) {
            wxcode = code;
            RequsetWX();
        }
    }

    void RequsetWX() {
        Debug.Log("RequsetWX");
        SendMsg(new NetMessage(MessageConst.CMD_NET_REQ_ACCESS_TOKEN_WX_SUCCESS, wxcode, (data) => {
            Debug.Log("reqAccessToken finish");
            foreach(ResponseBean.wxAccessTokenBean tokenbean in (data as List<ResponseBean.wxAccessTokenBean>)) {
                Debug.Log("datas foreach");
                RequestBean.wxreqUserInfo body = new RequestBean.wxreqUserInfo();
                body.access_token = tokenbean.access_token;
                body.openid = tokenbean.openid;
                // Saved before the user info request so that saveUserinfo can put it into the
                // bean.
                refreshtoken = tokenbean.refresh_token;


                SendMsg(new NetMessage(MessageConst.CMD_NET_REQ_USERINFO_WX, body, (userdata) => {
                    Debug.Log("reqUserInfo finish");
                    foreach(ResponseBean.wxreqUserInfoBean userinfodata in (userdata as List<ResponseBean.wxreqUserInfoBean>)) {

                        saveUserinfo(userinfodata);
                        // Sent once per user info entry, telling UserInfoController that
                        // ThirdPartyUser logged in.
                        SendMsg(new ContextMessage(24008, new IntegerMessage(24004, (int)(UserType.ThirdPartyUser))));
                    }

                }));
            }


        }));
    }


    void loglastWX(string token) {
        refreshtoken = token;

        // Reports the login to the controller right away, before the refresh reply, so the user
        // type is set even while the refresh is pending.
        SendMsg(new MessageBase(15050));
        SendMsg(new ContextMessage(24008, new IntegerMessage(24004, (int)(UserType.ThirdPartyUser))));

        SendMsg(new NetMessage(MessageConst.CMD_NET_REFRESH_TOKEN_WX, refreshtoken, (data) => {
            foreach(ResponseBean.refreshTokenBean tokenbean in (data as List<ResponseBean.refreshTokenBean>)) {
                RequestBean.wxreqUserInfo body = new RequestBean.wxreqUserInfo();
                body.access_token = tokenbean.access_token;
                body.openid = tokenbean.openid;
                refreshtoken = tokenbean.refresh_token;


                SendMsg(new NetMessage(MessageConst.CMD_NET_REQ_USERINFO_WX, body, (userdata) => {
                    foreach(ResponseBean.wxreqUserInfoBean userinfodata in (userdata as List<ResponseBean.wxreqUserInfoBean>)) {
                        saveUserinfo(userinfodata);
                    }

                }));
            }
        }));
    }

    void saveUserinfo(ResponseBean.wxreqUserInfoBean wxub) {
        Debug.Log("saveUserinfo");

        UserInfoBean userbean = new UserInfoBean();
        userbean.username = wxub.nickname;
        userbean.unionid = wxub.unionid;
        userbean.headimgurl = wxub.headimgurl;
        userbean.Country = wxub.country;
        // TotalSeconds is a double, so fractions are kept: 1.5 seconds after the epoch gives
        // "1.5".
        tokenReqtime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds + string.Empty;
        if(!string.IsNullOrEmpty(refreshtoken)) {
            userbean.refreshtoken = refreshtoken;
            userbean.lasttime = tokenReqtime;
        }
        userbean.Sex = wxub.sex;
        userbean.Province = wxub.province;
        for(int i = 0; i < wxub.privilege.Length; i++) {
            userbean.Privilege.Add(wxub.privilege[i]);
        }
        SendMsg(new ObjectMessage(OpCode.CMD_Wxuserdatachange, userbean));
    }



    public void WeChatLogin() {
        // 15050 is sent before the native login call, as loglastWX and the guest login also send
        // it first.
        SendMsg(new MessageBase(15050));
        AndroidHelper.WeChatLogin();
    }
}
