/*
 * Runs the extend scene as a state machine driven by messages 21001 to 21006. Awake preloads and
 * registers for those IDs; Start records the scene as the built-in "ExtendScene", initialises the
 * FSM and registers init, active, pause and change states, each listing the transitions it
 * accepts. HandleMessage then maps each ID to a ChangeState call.
 */
using UnityEngine;

public class ExtendSceneController : SceneControllerBase
{
    public ResloadInfo sceneinfo;
    public ExtendSceneController()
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
        this.curScene = new SceneBean("ExtendScene", SceneType.inbulid);
        this.initFSM();

        // Declared transitions: init to active, active to pause or change, pause to active, change
        // to pause.
        ExtendSceneInitState extendSceneInitState = new ExtendSceneInitState(this);
        extendSceneInitState.AddTransition(SceneTranID.active, SceneTranID.active);
        ExtendSceneActiveState extendSceneActiveState = new ExtendSceneActiveState(this);
        extendSceneActiveState.AddTransition(SceneTranID.pause, SceneTranID.pause);
        extendSceneActiveState.AddTransition(SceneTranID.change, SceneTranID.change);
        ExtendScenePauseState extendScenePauseState = new ExtendScenePauseState(this);
        extendScenePauseState.AddTransition(SceneTranID.active, SceneTranID.active);
        ExtendSceneChangeState extendSceneChangeState = new ExtendSceneChangeState(this);
        extendSceneChangeState.AddTransition(SceneTranID.pause, SceneTranID.pause);

        RegisterState(
            new FSMStateBase[]
            {
                extendSceneInitState,
                extendSceneActiveState,
                extendScenePauseState,
                extendSceneChangeState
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
                // 21002 replaces Start's default curScene with the SceneBean it carries before
                // changing state; a value that is not a SceneBean leaves curScene null.
                this.curScene = ((ObjectMessage)msg).value as SceneBean;
                base.ChangeState(SceneTranID.active);
                break;

            case 21005:
                base.ChangeState(SceneTranID.pause);
                break;

            // 21006 also goes to active, the transition the pause state declares.
            case 21006:
                base.ChangeState(SceneTranID.active);
                break;

            case 21003:
                base.ChangeState(SceneTranID.change);
                break;

            case 21004:
                base.ChangeState(SceneTranID.exit);
                break;
        }

        return true;
    }

    /// <summary>
    /// Returns the same fixed priority as MainSceneController.
    /// </summary>
    public override int MessagePriority()
    {
        return 999;
    }
}
