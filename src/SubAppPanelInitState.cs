/*
 * Init state of the sub-app panel: entering attaches the controller actions to the panel's
 * buttons. Back closes the panel, download starts it, update sends message 15062 with the current
 * app, and start, pause, resume and retry call the matching controller methods. The listeners read
 * target.curAppbean when clicked, not when added, so they act on whichever app the panel shows at
 * that moment.
 */
using UnityEngine.UI;

public class SubAppPanelInitState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelInitState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.init;
    }

    public override void DoEnter()
    {
        target.GetUI("title/backButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            target.close(true);
        });
        target.GetUI("bottom/DownButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            target.StartDown();
        });
        target.GetUI("bottom/UpdateButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            target.SendMsg(new ObjectMessage(15062, target.curAppbean));
        });

        target.GetUI("bottom/StartButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            target.start();
        });

        // These three buttons sit under bottom/downmodel, which other states show and hide; their
        // listeners stay attached through those changes.
        MsgUIBehaviour pausedownbt = target.GetUI("bottom/downmodel/pausedownButton"), 
                     resumedownbt = target.GetUI("bottom/downmodel/resumedownButton"), 
                     retrydownbt = target.GetUI("bottom/downmodel/replayButton");

        pausedownbt.GetComponent<Button>().onClick.AddListener(() =>
        {
            target.PauseDown();
        });

        resumedownbt.GetComponent<Button>().onClick.AddListener(() =>
        {
            target.ResumeDown();
        });

        retrydownbt.GetComponent<Button>().onClick.AddListener(() =>
        {
            target.RestartDown();
        });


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
