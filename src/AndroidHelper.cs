/*
 * Static bridge from Unity to the Android activity: each call looks up UnityPlayer's
 * currentActivity and invokes a Java method by name, returning its bool or int result where there
 * is one. The UnityPlayer class handle is cached in jc on first use, while the activity itself is
 * fetched again on every call. The status and navigation bar overloads that take AndroidBarStates
 * go through AndroidStatusBar, after pointing it at the current activity's window.
 */
using UnityEngine;

public class AndroidHelper {

    /// <summary>
    /// Created lazily by whichever property runs first and then reused, which is why both
    /// properties check it.
    /// </summary>
    static AndroidJavaClass jc;
    public static AndroidJavaObject CurrentActivity {
        get {
            if(jc == null) {
                jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            return jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

    }

    public static AndroidJavaObject CurrentActivityWindow {
        get {
            if(jc == null) {
                jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            return jc.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getWindow");

        }
    }

    public static void initWeChat(string wxappid) {
        CurrentActivity.Call("initWeChat", wxappid);
    }

    public static void isInstallWeChat() {
        CurrentActivity.Call("isWXAppInstalled");
    }

    public static void WeChatLogin() {
        CurrentActivity.Call("loginByWeChat");
    }

    public static void CallPhone(string phoneNumber) {
        CurrentActivity.Call("CallPhone", phoneNumber);
    }

    public static void CopyText(string text) {
        CurrentActivity.Call("CopyText", text);
    }

    public static bool hasEnoughMemory(string path, long filelength) {
        return CurrentActivity.Call<bool>("hasEnoughMemory", path, filelength);
    }

    public static int GetNetState() {
        return CurrentActivity.Call<int>("getNetworkType");
    }

    public static void SwitchSystemStateBar(bool ison) {
        if(ison) {
            CurrentActivity.Call("showSystemUi");
        } else {
            CurrentActivity.Call("closeSystemUi");
        }


    }
    /// <summary>
    /// The control window is set before the state so the change applies to the current activity's
    /// window; the navigation bar method below keeps the same order.
    /// </summary>
    public static void SwitchSystemStateBar(AndroidBarStates state) {
        AndroidStatusBar.CurControlWindow = CurrentActivityWindow;
        AndroidStatusBar.statusBarState = state;
    }
    public static void SwitchSystemNavigationBar(AndroidBarStates state) {
        AndroidStatusBar.CurControlWindow = CurrentActivityWindow;
        AndroidStatusBar.navigationBarState = state;
    }


    /// <summary>
    /// Starts true so the first HideSplashView reaches Java; later hides are skipped until
    /// ShowSplashView sets it again.
    /// </summary>
    static bool isSplashViewShow = true;
    public static void ShowSplashView() {
        isSplashViewShow = true;
        CurrentActivity.Call("ShowSplashView");
    }

    public static void HideSplashView() {
        if(isSplashViewShow) {
        CurrentActivity.Call("HideSplashView");
            isSplashViewShow = false;
        }
        
    }

    public static void OpenAuthSetting() {
        CurrentActivity.Call("openAuthSetting");
    }

    public static void OpenNetSetting() {
        CurrentActivity.Call("openNetSetting");
    }
}
