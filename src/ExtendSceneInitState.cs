/*
 * Init-phase state of the extended-scene controller: entering it sends message 15086 through the
 * controller, while copying state data and leaving defer to the base class. Act and Reason do
 * nothing, so this state never changes state on its own.
 */
using DefaultNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

public class ExtendSceneInitState : FSMStateBase
{
    public ExtendSceneController target;
    public ExtendSceneInitState(ExtendSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)ExtendSceneController.SceneState.Init;
    }

    public override void Act()
    {
        
    }

    public override void Reason()
    {
        
    }

    public override void CopyStateData(FSMStateBase state)
    {
        base.CopyStateData(state);
    }

    public override void DoBeforeLeaving()
    {
        base.DoBeforeLeaving();
    }

    public override void DoEnter()
    {
        target.SendMsg(new MessageBase(15086));
    }
}
