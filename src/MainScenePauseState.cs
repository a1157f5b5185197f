/*
 * Pause-phase state of the main-scene controller; it keeps the controller and state id, and none
 * of its hooks do any work.
 */
using UnityEngine;

public class MainScenePauseState : FSMStateBase
{
    public MainSceneController target;
    public MainScenePauseState(MainSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)MainSceneController.SceneState.Pause;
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
