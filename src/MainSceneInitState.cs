/*
 * Init-phase state of the main-scene controller; entry does nothing, while copying state data and
 * leaving defer to the base-class behaviour.
 */
using UnityEngine;

public class MainSceneInitState : FSMStateBase
{
    public MainSceneController target;
    public MainSceneInitState(MainSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)MainSceneController.SceneState.Init;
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
       
    }
}
