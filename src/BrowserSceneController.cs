/*
 * Drives a scene through a state machine from bus messages. Awake registers the six ids it answers
 * to. Start creates the init, active, pause and change states, gives each the transitions it
 * allows, and registers them together. HandleMessage turns each id into a ChangeState call, and
 * 21002 also stores the scene it carries.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class BrowserSceneController : SceneControllerBase
{
    // Use this for initialization
    void Awake()
    {
        // Each id here has a matching case in HandleMessage.
        msgids = new ushort[]{ 
            21001,
            21002,
            21005,
            21006,

            21003,
            21004
        };
        preload();
        RegisterSelf(this, msgids);

    }

    void Start()
    {

        initFSM();

        //对每个状态初始化之后加入

        BrowserSceneInitState initsceneState = new BrowserSceneInitState(this);
        //定义切换到各个状态的条件 1.替换场景 2.激活 (21002)
        initsceneState.AddTransition(SceneTranID.init, SceneTranID.init);
        initsceneState.AddTransition(SceneTranID.active, SceneTranID.active);

        initsceneState.AddTransition(SceneTranID.change, SceneTranID.change);

        BrowserSceneActiveState activesceneState = new BrowserSceneActiveState(this);

        activesceneState.AddTransition(SceneTranID.exit, SceneTranID.exit);

        activesceneState.AddTransition(SceneTranID.change, SceneTranID.change);



        BrowserScenePauseState pausesceneState = new BrowserScenePauseState(this);
        pausesceneState.AddTransition(SceneTranID.init, SceneTranID.init);


        BrowserSceneChangeState changesceneState = new BrowserSceneChangeState(this);

        changesceneState.AddTransition(SceneTranID.exit, SceneTranID.exit);

        RegisterState(new FSMStateBase[] { initsceneState, activesceneState, 
            pausesceneState, changesceneState }); 


    }

    public override bool HandleMessage(MessageBase msg)
    {

        switch (msg.msgID)
        {
            case 21001:
                ChangeState(SceneTranID.init);
                break;
            case 21002:
                // curScene is assigned before ChangeState, so it already holds the new SceneBean
                // when the switch to active starts.
                curScene = (msg as ObjectMessage).value as SceneBean;
                ChangeState(SceneTranID.active);
                break;
            case 21005:
                ChangeState(SceneTranID.pause);
                break;
            case 21006:
                ChangeState(SceneTranID.active);
                break;
            case 21003:
                ChangeState(SceneTranID.change);
                break;
            case 21004:
                ChangeState(SceneTranID.exit);
                break;
            default:
                break;
        }
        // Returns true for every id, including ones that fall to the default case.
        return true;
    }
    public override int MessagePriority()
    {
        return 999;
    }

}
