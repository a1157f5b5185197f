/*
 * Message-driven controller that owns the active user type and routes user commands to the
 * matching user widget. Message 24001 creates widgets for ExtConfig.channelid, and messages
 * carrying an int select a widget by type. When a widget finishes logging in, it sends back a
 * ContextMessage 24008 that wraps 24004, and handleData turns that into the new userType and then
 * sends message 27018.
 */
using LitJson;
using UnityEngine;

public class UserInfoController : UserControllerBase {


    bool initialized;
    /// <summary>
    /// -999 marks that no user is active; only this value lets 24004 log in, and logout restores
    /// it.
    /// </summary>
    int userType = -999;
    // Use this for initialization
    void Awake() {
        msgids = new ushort[] {
            24001,
            24002,
            24008,
            24004,
            MessageConst.MSG_UI_OPEN_LOGIN,
            24007,
            24009,
            24005,
            24003
        };
        this.name = "UserInfoController";
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg) {
        switch(msg.msgID) {
            case 24001:
                init();
                break;
            case 24002:
                GetUserWidget((msg as IntegerMessage).value).getToken();
                break;
            case 24003:
                GetUserWidget(userType).reqUserInfo();
                break;
            case 24004:
                if(userType == -999) {
                    // Login requests are ignored while a user type is set, so a second login needs
                    // a logout first.
                    GetUserWidget((msg as IntegerMessage).value).login();
                }
                break;
            case 24005:
                ObjectMessage objectMessage = msg as ObjectMessage;
                UserInfoBean ubean = objectMessage.value as UserInfoBean;
                // The stored bean's type selects the widget and becomes userType at once, without
                // waiting for a 24008 reply.
                GetUserWidget(ubean.type).loginlast(ubean.refreshtoken);
                userType = ubean.type;
                break;
            case MessageConst.MSG_UI_OPEN_LOGIN:
                GetUserWidget(userType).logout();
                userType = -999;
                SendMsg(new ObjectMessage(MessageConst.CMD_SWITCH_SCENE_BEGIN, new SceneBean("mainSceneugui", SceneType.inbulid)));
                break;
            case 24007:
                GetUserWidget((msg as IntegerMessage).value).logup();
                break;
            case 24009:
                EventMessage message = msg as EventMessage;
                // Replies through the callback with the current user type, which is -999 when
                // nobody is logged in.
                message.callback(new object[] { userType });
                break;
            case 24008:
                handleData(msg);
                break;
            default:
                break;
        }
        return true;
    }

    void init() {
        int appchannel = ExtConfig.channelid;
        DataBase usertypelist = null;
        // Channel -1 creates only the admin widget and logs it in immediately; the bean stored
        // under usertypelist names the types offered. For example, channel 1 offers only GuestUser
        // even though it also creates the WeChat widget, which appends ThirdPartyUser once WeChat
        // reports INSTALL. Other channels create nothing.
        switch(appchannel) {
            case -1:
                CreateUserWidget(UserType.AdminUser).login();
                usertypelist = new DataBase("usertypelist", new UserType[] { UserType.AdminUser });
                break;
            case 0:
                CreateUserWidget(UserType.GuestUser);
                CreateUserWidget(UserType.ThirdPartyUser);
                CreateUserWidget(UserType.AdminUser);
                usertypelist = new DataBase("usertypelist", new UserType[] { UserType.AdminUser, UserType.GuestUser });
                break;
            case 1:
                CreateUserWidget(UserType.GuestUser);
                CreateUserWidget(UserType.ThirdPartyUser);
                usertypelist = new DataBase("usertypelist", new UserType[] { UserType.GuestUser });
                break;
            case 2:
                CreateUserWidget(UserType.GuestUser);
                usertypelist = new DataBase("usertypelist", new UserType[] { UserType.GuestUser });
                break;
            case 3:
                CreateUserWidget(UserType.ThirdPartyUser);
                usertypelist = new DataBase("usertypelist", new UserType[] { UserType.ThirdPartyUser });
                break;
            default:
                break;
        }
    }

    //receive from ios or android
    public void receiveWXCode(string code) {
        // The cast relies on the factory creating a WXUserWidget for ThirdPartyUser.
        WXUserWidget wxws = GetUserWidget((int)UserType.ThirdPartyUser) as WXUserWidget;

        wxws.receiveCode(code);
    }

    void handleData(MessageBase msg) {
        ContextMessage cmg = msg as ContextMessage;
        // Only a wrapped 24004 is handled; its int value is the user type that logged in.
        switch(cmg.value.msgID) {
            case 24004:
                Debug.Log("login");
                userType = (cmg.value as IntegerMessage).value;
                SendMsg(new MessageBase(27018));
                break;
        }
    }



}
