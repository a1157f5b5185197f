/*
 * Five state-machine states cover a browser scene's life cycle, and only Active and Change act.
 * Active starts a coroutine on the controller that requests local app data, waits for the end of
 * the frame, then requests the app list and fits the UI to the screen orientation. Change sends
 * the dispose command when it is entered. Exit, Init and Pause do nothing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 场景进入状态
/// </summary>
public class BrowserSceneActiveState : FSMStateBase
{
    public BrowserSceneController target;
    public BrowserSceneActiveState(BrowserSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)BrowserSceneController.SceneState.Active;
    }

    public override void DoEnter()
    {
        Debug.Log("BrowserSceneActiveState DoEnter");
        // DoEnter cannot yield, so the staged work runs as a coroutine started on the controller.
        target.StartCoroutine(_Start());
    }

    IEnumerator _Start()
    {
        target.SendMsg(new MessageBase(OpCode.CMD_Cloudappdatarequestlocalappdatas));
        // Splits the two requests across frames, so the request for the app list goes out only
        // after the frame in which local data was requested has finished.
        yield return new WaitForEndOfFrame();
        target.SendMsg(new MessageBase(OpCode.CMD_Cloudappdatarequestapps));
        // Runs only after the second request has been sent, one frame after entry.
        target.FitUIScreenOrientation();
    }
    public override void DoBeforeLeaving()
    {
    }
    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
    }

    public override void Act()
    {
    }
}

/// <summary>
/// 场景切换退出状态
/// </summary>
public class BrowserSceneChangeState : FSMStateBase
{
    public BrowserSceneController target;
    public BrowserSceneChangeState(BrowserSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)BrowserSceneController.SceneState.Change;
    }

    public override void DoEnter()
    {
        // Sends the dispose command once, each time the scene enters Change.
        target.SendMsg(new MessageBase(OpCode.CMD_Cloudappdispose));
    }
    public override void DoBeforeLeaving()
    {
    }
    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
    }

    public override void Act()
    {
    }
}

/// <summary>
/// 场景退出状态
/// </summary>
public class BrowserSceneExitState : FSMStateBase
{
    public BrowserSceneExitState(BrowserSceneController ctrl)
    {
        // Keeps no reference to the controller; it only records the Exit state ID.
        stateID = (int)BrowserSceneController.SceneState.Exit;
    }

    public override void DoEnter()
    {

    }
    public override void DoBeforeLeaving()
    {
    }
    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
    }

    public override void Act()
    {
    }
}


/// <summary>
/// 场景初始化状态
/// </summary>
public class BrowserSceneInitState : FSMStateBase
{
    public BrowserSceneController target;
    public BrowserSceneInitState(BrowserSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)BrowserSceneController.SceneState.Init;
    }

    public override void Act()
    {

    }

    public override void Reason()
    {

    }

    public override void CopyStateData(FSMStateBase state)
    {
        // Forwards to the base implementation, unlike the other states, whose overrides are empty.
        base.CopyStateData(state);
    }

    public override void DoBeforeLeaving()
    {
        base.DoBeforeLeaving();
    }

    public override void DoEnter()
    {

    }
}

/// <summary>
/// 场景暂停状态
/// </summary>
public class BrowserScenePauseState : FSMStateBase
{
    public BrowserSceneController target;
    public BrowserScenePauseState(BrowserSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)BrowserSceneController.SceneState.Pause;
    }

    public override void DoEnter()
    {

    }
    public override void DoBeforeLeaving()
    {
    }
    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
    }

    public override void Act()
    {
    }
}
