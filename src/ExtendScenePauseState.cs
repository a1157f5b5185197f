/*
 * Pause-phase state of the extended-scene controller; it keeps its controller and state id, but
 * every hook is empty, so entering or leaving it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtendScenePauseState : FSMStateBase
{
    public ExtendSceneController target;
    public ExtendScenePauseState(ExtendSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)ExtendSceneController.SceneState.Pause;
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
