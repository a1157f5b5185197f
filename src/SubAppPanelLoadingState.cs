/*
 * Loading state of the sub-app panel: entering shows a disabled start button labelled as loading
 * and hides the download and back buttons. Leaving reverses each change, gives the button its
 * start label again and hides it.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelLoadingState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelLoadingState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.loading;
    }

    public override void DoEnter()
    {
        // update button ui "loading"
        target.GetUI("bottom/StartButton").show();
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("title/backButton").hide();
        target.GetUI("bottom/StartButton").GetComponentInChildren<Text>().text = "加载中...";
        // DoBeforeLeaving makes the button interactive again.
        target.GetUI("bottom/StartButton").unableInteract();
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/StartButton").hide();
        target.GetUI("bottom/DownButton").show();
        target.GetUI("title/backButton").show();
        target.GetUI("bottom/StartButton").GetComponentInChildren<Text>().text = "开始";
        target.GetUI("bottom/StartButton").enableInteract();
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
