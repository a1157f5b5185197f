/*
 * Guest user backend whose calls are all message sends: init requests guest data and sets
 * initialized, login sends message 15050 and then a guest data change, logout cleans guest data,
 * and getUserData passes its callback and user data on in an event message. loginlast ignores the
 * refresh token and just logs in, and token, user info and logup calls do nothing.
 */
using System;
using UnityEngine;

public class GuestUserWidget : UserWidgetBase {
    public GuestUserWidget() {
        type = UserType.GuestUser;
    }

    public override void init() {
        SendMsg(new MessageBase(OpCode.CMD_Guestuserdatarequest));
        initialized = true;
    }

    public override void UpdateUserSetting(string setting) {
        SendMsg(new StringMessage(OpCode.CMD_GuestUserdataupdate, setting));
    }

    public override void loginlast(string refreshtoken) {
        login();
    }

    public override void getToken() {
    }

    public override void reqUserInfo() {
    }

    public override void login() {
        SendMsg(new MessageBase(15050));
        SendMsg(new MessageBase(OpCode.CMD_Guestuserdatachange));
        Debug.Log("Guest Login");
    }

    public override void logout() {
        SendMsg(new MessageBase(OpCode.CMD_Guestuserdataclean));
    }

    public override void logup() {
    }

    public override void getUserData(Action<object[]> onfinish, object userdata) {
        SendMsg(new EventMessage(OpCode.CMD_Guestuserdataget, onfinish, userdata));
    }


}
