/*
 * Exit-phase state of the extended-scene controller; it only sets its state id, does not keep the
 * controller it is given, and does nothing on entry or exit.
 */
using DefaultNamespace;
using UnityEngine;
public class ExtendSceneExitState : FSMStateBase
{
    public ExtendSceneExitState(ExtendSceneController ctrl)
    {
        stateID = (int)ExtendSceneController.SceneState.Exit;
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
