/*
 * Closed state of the sub-app panel: entering it stops listening for SUBAPPBEANCHANGE and
 * DOWNICONFIN and resets the config, current app, scroll position and progress bar. Leaving
 * subscribes to the same two messages again.
 */
using DefaultNamespace;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelCloseState : FSMStateBase
{
    public SubAppPanelCtrl target;
    public SubAppPanelCloseState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.close;
    }

    public override void DoEnter()
    {
        target.UnRegisterSelf(target, new ushort[] { MsgID.SUBAPPBEANCHANGE,MsgID.DOWNICONFIN});
        target.resconfig = null;
        target.curAppbean = null;
        // 1 is the top of a vertical scroll rect, so the panel reopens scrolled to the top.
        target.scrollrect.verticalNormalizedPosition = 1;
        target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>().value = 0;
    }

    public override void DoBeforeLeaving()
    {
        target.RegisterSelf(target, new ushort[] { MsgID.SUBAPPBEANCHANGE, MsgID.DOWNICONFIN });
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
