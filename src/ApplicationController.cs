using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the application controller: owns the scene to load, the app state machine, and
/// drives the managers every frame.
/// </summary>
public abstract class ApplicationController : MonobehaviorListener
{
    public enum BrowserApplicationStateType
    {
        Init = 151,
        Active = 152,
    }

    public ushort[] msgids;
    public SceneBean curScene;
    public SceneBean nextScene;
    // called once the screen has the next scene's orientation
    public Action onScreenOrientationChangeEnd;
    protected FSMSystem fsm = new FSMSystem();

    public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = (this.msgids ?? new ushort[0]).Union(msgids).ToArray();
        ApplicationManager.Instance.RegisterMessage(listener, msgids);
    }

    public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = (this.msgids ?? new ushort[0]).Except(msgids).ToArray();
        ApplicationManager.Instance.UnRegisterMessage(listener, msgids);
    }

    public void SendMsg(MessageBase msg)
    {
        ApplicationManager.Instance.SendMsg(msg);
    }

    protected void initFSM()
    {
        fsm = new FSMSystem();
    }

    public void RegisterState(params FSMStateBase[] states)
    {
        fsm.AddState(states);
    }

    public void ChangeState(ApplicationTranID tranID)
    {
        fsm.PerformTransition((ushort)tranID);
    }

    public virtual void LoadSceneAsync()
    {
    }

    /// <summary>
    /// Turns the screen to nextScene's orientation: forced, at once; else the rotate prompt
    /// (15007) asks the user to turn the device and the screen is turned for them only after
    /// about 300 frames. Then calls onScreenOrientationChangeEnd.
    /// </summary>
    protected void ChangeScreenOrientation()
    {
        StartCoroutine(_ChangeScreenOrientation(nextScene));
    }

    IEnumerator _ChangeScreenOrientation(SceneBean scene)
    {
        if (scene != null && Screen.orientation != scene.screenOrientation)
        {
            if (scene.forceScreenOrientation)
            {
                Screen.orientation = scene.screenOrientation;
            }
            else
            {
                // the loaded scene's ScreenOrientationPanelUI prompts until the device has turned
                SendMsg(new ObjectMessage(MessageConst.MSG_UI_UPDATEORIENTATION, scene));
            }
        }
        // lets the load finish first (curScene, isloading)
        yield return null;
        int frames = 0;
        while (scene != null && Screen.orientation != scene.screenOrientation && frames++ < 300)
        {
            yield return null;
        }
        // not turned in time: turned for the user (the prompt closes itself on it)
        if (scene != null && Screen.orientation != scene.screenOrientation)
        {
            Screen.orientation = scene.screenOrientation;
        }
        if (onScreenOrientationChangeEnd != null)
        {
            onScreenOrientationChangeEnd();
        }
    }

    void Update()
    {
        if (fsm.CurrentState != null)
        {
            fsm.CurrentState.Reason();
            fsm.CurrentState.Act();
        }
        // updates every manager (UIManager's Escape, DownloadManager's runners...)
        MessageCenter.Instance.Update();
        ThreadsHelper.Update();
    }

    void OnDestroy()
    {
        if (msgids != null)
        {
            UnRegisterSelf(this, msgids);
        }
    }
}
