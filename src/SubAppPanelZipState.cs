/*
 * Install state of the sub-app panel: entering shows the progress area with a full bar and an
 * installing label and hides the download and stop buttons. Reason moves to the local state when
 * the app's type becomes LOCAL and to the error state on ERRPR. Leaving hides the progress area
 * and brings the two buttons back.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelZipState : FSMStateBase
{
    public SubAppPanelCtrl target;
    public SubAppPanelZipState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.zip;
    }

    public override void DoEnter()
    {
        target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>().value = 1;
        target.GetUI("bottom/downmodel").show();
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("bottom/downmodel/stopdownButton").hide();
        target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>().text = "正在安装";
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/downmodel").hide();
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/downmodel/stopdownButton").show();
    }

    public override void CopyStateData(FSMStateBase state)
    {
        
    }

    public override void Reason()
    {
        if(target.curAppbean.type==AppType.LOCAL)
        target.ChangeState(SubAppPanelTranID.local);
        else if(target.curAppbean.type==AppType.ERRPR)
        target.ChangeState(SubAppPanelTranID.error);
    }

    public override void Act()
    {

    }
}
