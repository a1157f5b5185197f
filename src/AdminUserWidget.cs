/*
 * Admin user backend that turns each lifecycle call into a message send. init requests data and
 * sets initialized, settings go out as a string message, and login and logout drive the inherited
 * logged flag. Token, user info and logup calls do nothing here.
 */
using System;
using UnityEngine;

public class AdminUserWidget : UserWidgetBase {
    public AdminUserWidget() {
        type = UserType.AdminUser;
    }

    public override void init() {
        SendMsg(new MessageBase(18118));
        initialized = true;
    }

    public override void UpdateUserSetting(string setting) {
        SendMsg(new StringMessage(18126, setting));
    }

    public override void getToken() {
    }

    public override void reqUserInfo() {
    }

    public override void loginlast(string refreshtoken) {
        login();
    }

    public override void login() {
        // While logged is 1, repeat logins, including loginlast, send nothing; only logout resets
        // the flag.
        if(logged == 1) { return; }

        logged = 1;
        SendMsg(new MessageBase(18121));
        Debug.Log("Admin Login");

    }

    public override void logout() {
        logged = 0;
        SendMsg(new MessageBase(18122));
    }

    public override void logup() {
    }

    public override void getUserData(Action<object[]> onfinish, object userdata) {
        SendMsg(new EventMessage(18124, onfinish, userdata));
    }


}
