/*
 * Change-phase state of the extended-scene controller; entering it clears the controller's
 * sceneinfo, and every other hook is empty.
 */
using DefaultNamespace;
using UnityEngine;

public class ExtendSceneChangeState : FSMStateBase
{
    public ExtendSceneController target;
    public ExtendSceneChangeState(ExtendSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)ExtendSceneController.SceneState.Change;
    }

    public override void DoEnter()
    {
        target.sceneinfo = null;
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
