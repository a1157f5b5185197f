/*
 * Maps a user type to a new widget: AdminUser, GuestUser and ThirdPartyUser get the admin, guest
 * and WeChat widgets, while AccountUser or any other value returns null.
 */
using UnityEngine;

public class UserWidgetFactory {
    public static UserWidgetBase Create(UserType type) {
        UserWidgetBase wid = null;
        switch(type) {
            case UserType.AccountUser:
                break;
            case UserType.AdminUser:
                wid = new AdminUserWidget();
                break;
            case UserType.GuestUser:
                wid = new GuestUserWidget();
                break;
            case UserType.ThirdPartyUser:
                wid = new WXUserWidget();
                break;
        }
        return wid;
    }
}
