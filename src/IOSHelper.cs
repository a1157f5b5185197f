/*
 * Declares native iOS functions that are linked into the app binary through the "__Internal"
 * DllImport; they cover WeChat setup and login, phone calls, the clipboard, settings pages and the
 * status bar. The three status bar functions are private and can only be reached through the
 * public ShowStatusBar, BarStyle and BarAnim wrappers, which forward their arguments unchanged.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class IOSHelper {
    /// <summary>
    /// 展示出微信登录界面
    /// </summary>
    [DllImport("__Internal")]
    public static extern void sendAuthRequest();

    [DllImport("__Internal")]
    public static extern void isWXinsteall();



    /// <summary>
    /// 微信注册
    /// </summary>
    [DllImport("__Internal")]
    public static extern void initWeChat(String appid);

    [DllImport("__Internal")]
    public static extern void loginlast();

    [DllImport("__Internal")]
    public static extern void ioslogout();


    [DllImport("__Internal")]
    public static extern void CallPhone(string number);

    [DllImport("__Internal")]
    public static extern void CopyText(string text);

    [DllImport("__Internal")]
    public static extern void OpenAuthSetting();

    [DllImport("__Internal")]
    public static extern void OpenNetSetting();


    [DllImport("__Internal")]
    private static extern void _ShowStatusBar(bool isShow);

    [DllImport("__Internal")]
    private static extern void _SetStatusBarStyle(int style);

    [DllImport("__Internal")]
    private static extern void _SetStatusBarAnimation(int anim);

    /// <summary>
    /// The style and anim ints of the wrappers below go straight to native code with no range check
    /// on this side.
    /// </summary>
    public static void ShowStatusBar(bool isShow) {
        _ShowStatusBar(isShow);
    }

    public static void BarStyle(int style) {
        _SetStatusBarStyle(style);
    }

    public static void BarAnim(int anim)
    {
        _SetStatusBarAnimation(anim);
    }


}
