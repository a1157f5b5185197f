/*
 * Cloud state of the sub-app panel, which the open state picks for preview-tagged apps; it keeps
 * the controller and id but has no behaviour of its own.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelCloudState : FSMStateBase
{
    public SubAppPanelCtrl target;
    public SubAppPanelCloudState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.cloud;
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
