/*
 * Exit-phase state of the main-scene controller; it takes no controller, only sets its state id,
 * and does nothing on entry or exit.
 */
using DefaultNamespace;
using UnityEngine;
public class MainSceneExitState : FSMStateBase
{
    public MainSceneExitState()
    {
        stateID = (int)MainSceneController.SceneState.Exit;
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
