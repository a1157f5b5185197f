/*
 * Runs the main scene as a state machine driven by messages 21001 to 21006, in the same way as
 * ExtendSceneController but with an exit state. Awake preloads and registers the IDs; Start
 * initialises the FSM and registers init, active, pause, change and exit states, each listing the
 * transitions it accepts. Unlike the extend controller, Start sets no default curScene, so here
 * curScene is set only by message 21002.
 */
using UnityEngine;

public class MainSceneController : SceneControllerBase
{
    public MainSceneController()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            21001,
            21002,
            21005,
            21006,
            21003,
            21004
        };
        preload();
        RegisterSelf(this, this.msgids);
    }

    // Use this for initialization
    private void Start()
    {
        this.initFSM();
        // Declared transitions: init to active, active to pause or change, pause to active, change
        // to pause or exit; the exit state lists none and is built without the controller.
        MainSceneInitState mainSceneInitState = new MainSceneInitState(this);
        mainSceneInitState.AddTransition(SceneTranID.active, SceneTranID.active);
        MainSceneActiveState mainSceneActiveState = new MainSceneActiveState(this);
        mainSceneActiveState.AddTransition(SceneTranID.pause, SceneTranID.pause);
        mainSceneActiveState.AddTransition(SceneTranID.change, SceneTranID.change);
        MainScenePauseState mainScenePauseState = new MainScenePauseState(this);
        mainScenePauseState.AddTransition(SceneTranID.active, SceneTranID.active);
        MainSceneChangeState mainSceneChangeState = new MainSceneChangeState(this);
        mainSceneChangeState.AddTransition(SceneTranID.pause, SceneTranID.pause);
        mainSceneChangeState.AddTransition(SceneTranID.exit, SceneTranID.exit);
        MainSceneExitState mainSceneExitState = new MainSceneExitState();
        RegisterState(
            new FSMStateBase[]
            {
                mainSceneInitState,
                mainSceneActiveState,
                mainScenePauseState,
                mainSceneChangeState,
                mainSceneExitState
            }
        );
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 21001:
                base.ChangeState(SceneTranID.init);
                break;

            case 21002:
                // A value that is not a SceneBean leaves curScene null, and the change to active
                // still follows.
                this.curScene = ((ObjectMessage)msg).value as SceneBean;
                base.ChangeState(SceneTranID.active);
                break;

            case 21005:
                base.ChangeState(SceneTranID.pause);
                break;

            case 21006:
                base.ChangeState(SceneTranID.active);
                break;

            case 21003:
                base.ChangeState(SceneTranID.change);
                break;

            // 21004 requests exit, which only the change state declares.
            case 21004:
                base.ChangeState(SceneTranID.exit);
                break;
        }

        return true;
    }

    public override int MessagePriority()
    {
        return 999;
    }
}
