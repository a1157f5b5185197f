/*
 * Runs the application's scene lifecycle from bus messages: state changes (27008 to init, 27009 to
 * active), quit, pausing through the time scale, and scene switches. A switch is described by
 * nextScene. LoadSceneAsync refuses while a load is running, announces the target on 21003 and
 * starts a coroutine. The coroutine clears root objects, loads the scene, sets the system bars,
 * unloads the old scene and then promotes nextScene to curScene. OpenPacketScene prepares an
 * extend scene and asks handler 6036 to reply with 27015, and that reply starts the load.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using LitJson;


public class BrowserApplicationCtrl : ApplicationController
{
    /// <summary>
    /// Set from the start of the coroutine to its last step; a second request in that window is
    /// dropped with a warning, not queued.
    /// </summary>
    private bool isloading;


    private void Awake()
    {
        msgids = new ushort[]{27008,
        27009,
        27011,
        MessageConst.CMD_SWITCH_SCENE_BEGIN,
        MsgID.ADINSTALLZIP,
        27013,
        27015,
        27010,
        27018,
        MsgID.NETWORKSETTING
        };
        initFSM();
        //持续存在
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    private void Start()
    {
        curScene = new SceneBean();

        BrowserApplicationInitState init = new BrowserApplicationInitState(this);
        // Each state is given only a transition to active before both are registered.
        init.AddTransition(ApplicationTranID.active, ApplicationTranID.active);

        BrowserApplicationActiveState active = new BrowserApplicationActiveState(this);
        active.AddTransition(ApplicationTranID.active, ApplicationTranID.active);

        RegisterState(init, active);
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 27008:
                ChangeState(ApplicationTranID.init);
                break;
            case 27009:
                ChangeState(ApplicationTranID.active);
                break;
            case 27010:
                Application.Quit();
                break;
            case 27011:
                Time.timeScale = 0;
                break;
            case MessageConst.CMD_SWITCH_SCENE_BEGIN:
                // Takes the target scene from the message payload and starts loading it at once.
                nextScene = (msg as ObjectMessage).value as SceneBean;
                LoadSceneAsync();
                break;
            case 27012:
                break;
            case MsgID.ADINSTALLZIP:
                OpenPacketScene((msg as ObjectMessage).value as PacketResConfig);
                break;
            case 27015:
                LoadSceneAsync();
                break;
            case 27018:
                // Returns to the browser scene only when it is not already the current one, so a
                // repeat request does not reload it.
                if (!curScene.name.Equals("BrowserSceneugui"))
                {
                    nextScene = new SceneBean("BrowserSceneugui", SceneType.inbulid);
                    LoadSceneAsync();
                }
                break;
            case MsgID.NETWORKSETTING:
                // Platforms other than Android and iOS ignore the request.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        AndroidHelper.OpenNetSetting();
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        IOSHelper.OpenNetSetting();
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }

        return true;
    }



    public override void LoadSceneAsync()
    {
        if (isloading)
        {
            Debug.LogWarning("_LoadSceneAsync");
            return;
        }
        // The target is announced before any teardown starts, so listeners learn about it while
        // the old scene is still intact.
        SendMsg(new ObjectMessage(21003, nextScene));

        StartCoroutine(_LoadSceneAsync());
    }


    public void closeSystemUi()
    {
        Screen.fullScreen = true;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                AndroidHelper.SwitchSystemStateBar(AndroidBarStates.Hidden);
                AndroidHelper.SwitchSystemNavigationBar(AndroidBarStates.Hidden);
                break;
            case RuntimePlatform.IPhonePlayer:
                IOSHelper.ShowStatusBar(false);
                break;
            default:
                break;
        }
    }

    public void showSystemUi()
    {
        Screen.fullScreen = false;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                AndroidHelper.SwitchSystemStateBar(AndroidBarStates.TranslucentOverContent);
                AndroidHelper.SwitchSystemNavigationBar(AndroidBarStates.Visible);
                break;
            case RuntimePlatform.IPhonePlayer:
                IOSHelper.ShowStatusBar(true);
                break;
            default:
                break;
        }
    }

    IEnumerator _LoadSceneAsync()
    {
        isloading = true;
        // Lets the current frame finish before root objects are destroyed underneath it.
        yield return new WaitForEndOfFrame();
        //清理场景
        foreach (GameObject g in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
        {
            // A root survives if any object below it carries an InstanceMonoBehavior or if it has
            // non-default hide flags; every other root is deactivated and destroyed at once rather
            // than at the end of the frame.
            if (null == g.GetComponentInChildren<InstanceMonoBehavior>() && g.hideFlags == HideFlags.None)
            {
                g.SetActive(false);
                GameObject.DestroyImmediate(g);
            }
        }
        yield return new WaitForEndOfFrame();
        SendMsg(new MessageBase(30004));

        // inbulid scenes load by their own name, while extend scenes always load the shared
        // "ExtendScene" template; any other type loads nothing, but the rest of the sequence still
        // runs.
        switch (nextScene.type)
        {
            case SceneType.inbulid:
                AsyncOperation inao = SceneManager.LoadSceneAsync(nextScene.name, LoadSceneMode.Single);
                yield return inao;
                break;
            case SceneType.extend:
                AsyncOperation exao = SceneManager.LoadSceneAsync("ExtendScene", LoadSceneMode.Single);
                yield return exao;
                break;
            default:
                break;
        }
        if (nextScene.isShowSystemUi)
        {
            showSystemUi();
        }
        else
        {
            closeSystemUi();
        }
        yield return null;
        // Unloads the previous scene by name only if a scene of that name is still loaded after
        // the single-mode load.
        if (SceneManager.GetSceneByName(curScene.name).IsValid())
        {
            AsyncOperation unloadao = SceneManager.UnloadSceneAsync(curScene.name);
            yield return unloadao;
        }
        // Runs after the old scene is gone, so its assets no longer count as used.
        Resources.UnloadUnusedAssets();
        // real time, so a load still ends while time is paused (27011)
        yield return new WaitForSecondsRealtime(0.1f);
        ChangeScreenOrientation();
        curScene = nextScene;
        isloading = false;
    }

    public override int MessagePriority()
    {
        return 1000;
    }

    public void OpenPacketScene(PacketResConfig packetconfig)
    {
        // With no config there is nothing to prepare, so nextScene is left unchanged.
        if (packetconfig == null)
        {
            Debug.LogError("This packetconfig is null");
            return;
        }
        string fid = packetconfig.packetid;

        // The load starts only when 27015 comes back, and it reads whatever nextScene holds at
        // that moment, which is filled in just below.
        SendMsg(new OrderMessage(6036, fid,
            new ushort[] { 27015 }));

        nextScene = new SceneBean();
        nextScene.type = SceneType.extend;
        nextScene.isShowSystemUi = false;
        nextScene.screenOrientation = ScreenOrientation.LandscapeRight;
        nextScene.name = packetconfig.scenetemplate;
        nextScene.fid = fid;    //路由传递
    }


}
