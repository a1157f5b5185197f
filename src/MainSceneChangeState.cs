/*
 * Change-phase state of the main-scene controller; it stores the controller and its state id, and
 * every hook is empty.
 */
using UnityEngine;

public class MainSceneChangeState : FSMStateBase
{
    public MainSceneController target;
    public MainSceneChangeState(MainSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)MainSceneController.SceneState.Change;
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
