/*
 * Two state-machine states drive application start-up. Init marks the thread and the app to keep
 * running in the background and installs an orientation-change callback that sends two messages.
 * It also registers a Vuforia init-error handler and sends message 18001. Active hides the Android
 * splash view and, when no stored user value exists and no scene is queued, queues "mainSceneugui"
 * and starts loading it. Both states call ThreadsHelper.Update each time Reason runs.
 */
using System.Threading;
using UnityEngine;
using Vuforia;



/// <summary>
/// Entry state that hides the splash view and picks the first scene when none is queued yet.
/// </summary>
public class BrowserApplicationActiveState : FSMStateBase
{
    public BrowserApplicationCtrl target;
    public BrowserApplicationActiveState(BrowserApplicationCtrl ctrl)
    {
        target = ctrl;
        stateID = (int)BrowserApplicationCtrl.BrowserApplicationStateType.Active;
    }

    public override void DoEnter()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidHelper.HideSplashView();
        }

        DataBase bean = new DataBase("userbean");
        // Both must be null: if a scene is already queued, or a stored "userbean" value exists,
        // nothing is loaded here, so re-entering this state never overwrites a pending scene.
        if (bean.Value == null && target.nextScene == null)
        {
            target.nextScene = new SceneBean();
            target.nextScene.name = "mainSceneugui";
            target.LoadSceneAsync();
        }
    }
    public override void DoBeforeLeaving()
    {

    }
    public override void CopyStateData(FSMStateBase state)
    {
    }
    public override void Reason()
    {
        // Called every time the state machine asks this state to reason, so ThreadsHelper gets
        // regular updates while Active is current.
        ThreadsHelper.Update();
    }
    public override void Act()
    {
    }
}

public class BrowserApplicationInitState : FSMStateBase
{
    public BrowserApplicationCtrl target;
    public BrowserApplicationInitState(BrowserApplicationCtrl ctrl)
    {
        target = ctrl;
        stateID = (int)BrowserApplicationCtrl.BrowserApplicationStateType.Init;
    }

    public override void DoEnter()
    {
        Thread.CurrentThread.IsBackground = true;
        Application.runInBackground = true;
        // The lambda reads target.nextScene when it runs, not when it is assigned, so message
        // 21002 carries whatever scene is queued at the end of the orientation change.
        target.onScreenOrientationChangeEnd = () =>
        {
            target.SendMsg(new MessageBase(15025));
            target.SendMsg(new ObjectMessage(21002, target.nextScene));
        };

        // Vuforia calls vuforiaInitErrorCallback when its initialisation fails.
        Vuforia.VuforiaRuntime.Instance.RegisterVuforiaInitErrorCallback(vuforiaInitErrorCallback);

        target.SendMsg(new MessageBase(18001));
    }

    /// <summary>
    /// Builds a two-button restart tip whose yes-button sends message 27010, then either shows that
    /// tip or sends message 15080.
    /// </summary>
    private void vuforiaInitErrorCallback(Vuforia.VuforiaUnity.InitError error)
    {
        TipsBean tip = new TipsBean();
        tip.title = "非常抱歉";
        tip.message = "AR功能出错啦，请重启应用";
        tip.buttonNames = new string[] { "重启应用", "取消" };
        tip.yesmsgs = new MessageBase[] { new MessageBase(27010) };
        // Every case except INIT_NO_CAMERA_ACCESS leaves the tip unchanged; that case clears
        // isSystemCtrl.
        switch (error)
        {
            case VuforiaUnity.InitError.INIT_EXTERNAL_DEVICE_NOT_DETECTED:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_INVALID_KEY:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_CANCELED_KEY:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_MISSING_KEY:
                break;
            case VuforiaUnity.InitError.INIT_NO_CAMERA_ACCESS:
                tip.isSystemCtrl = false;
                break;
            case VuforiaUnity.InitError.INIT_DEVICE_NOT_SUPPORTED:
                break;
            case VuforiaUnity.InitError.INIT_ERROR:
                break;
        }
        Debug.LogError("VuforiaUnity.InitError =" + error);
        // The tip is sent only while isSystemCtrl is still set; after a camera-access error,
        // message 15080 is sent instead.
        if (tip.isSystemCtrl)
        {
            target.SendMsg(new ObjectMessage(MessageConst.MSG_UI_SHOW_TIP, tip));
        }
        else
        {
            target.SendMsg(new MessageBase(15080));
        }
    }

    public override void DoBeforeLeaving()
    {
    }
    public override void CopyStateData(FSMStateBase state)
    {
    }
    public override void Reason()
    {
        ThreadsHelper.Update();
    }
    public override void Act()
    {
    }
}
