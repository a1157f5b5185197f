/*
 * Active-phase state of the main-scene controller: on entry it sends message 15048 through the
 * controller and then has the controller fit its UI to the screen orientation. The other hooks are
 * empty.
 */
using DefaultNamespace;
using UnityEngine;
public class MainSceneActiveState : FSMStateBase
{
    public MainSceneController target;
    public MainSceneActiveState(MainSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)MainSceneController.SceneState.Active;
    }

    public override void DoEnter()
    {
        target.SendMsg(new MessageBase(15048));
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
