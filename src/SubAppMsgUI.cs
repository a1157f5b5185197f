/*
 * One sub-app tile, showing the app's name and icon plus download, unzip, delete and error
 * widgets, with a finite-state machine holding its current state. Start wires the tile click (mark
 * local and save, then open the sub-app) and the delete button, copies the icon texture into data,
 * and builds the machine. Update calls Reason and then Act on the current state every frame.
 * Messages either become transitions or refresh data, and updates meant for other apps are skipped
 * by comparing appid. The pointer handlers keep curtime and pressed, the press start time and
 * whether the press is held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
public class SubAppMsgUI : UIControllerBase, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{

    public SubAppBean data;

    public CustomUIBehaviour downmodel;
    public CustomUIBehaviour delmodel;
    public GameObject icon;
    public Button button;
    public Image progressBar;
    public CustomUIBehaviour decompressmodel;
    public CustomUIBehaviour errormodel;
    public Text ziptotalsize;
    public Text curzipsize;
    public Text nametext;
    public PacketResConfig resconfig;

    private FSMSystem fsm;
    public  float curtime;
    public  bool pressed;
    void Awake()
    {

        msgids = new ushort[]
                    {
                        MessageConst.MSG_UI_DOWNSUBAPP_NOW,
                        MessageConst.MSG_UI_UPDATESUBAPP_INFO,
                        MessageConst.MSG_UI_UPDATESUBAPP,

                    };
        RegisterSelf(this, msgids);
    }
    void Start()
    {
        button.onClick.AddListener(delegate ()
        {
            SendMsg(new MessageBase(MessageConst.MSG_UI_CHANGESTATE_LOCAL_AND_SAVEDATA));
            SendMsg(new ObjectMessage(MessageConst.MSG_UI_OPEN_SUBAPP,data));
        });
        delmodel.GetComponentInChildren<Button>().onClick.AddListener(delegate ()
        {
            deleteSubApp();
        });

        // data must already be assigned when Start runs, since the icon's current texture is
        // copied into it here before the machine is built.
        data.iconTexture = icon.GetComponent<RawImage>().texture as Texture2D;
        initFSM();

    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            // This case checks no appid; the transition applies to any tile that receives the
            // message.
            case MessageConst.MSG_UI_DOWNSUBAPP_NOW:
                ChangeState(SubAppUITranID.download);
                break;

            case MessageConst.MSG_UI_DELSUBAPP:
                ChangeState(SubAppUITranID.delete);
                break;
            case MessageConst.MSG_UI_CHANGESTATE_LOCAL_AND_SAVEDATA:
                ChangeState(SubAppUITranID.local);
                break;
            case MessageConst.MSG_UI_UPDATESUBAPP_INFO:
                ObjectMessage objMsg = msg as ObjectMessage;
                SubAppBean bean = objMsg.value as SubAppBean;
                // Only the tile with a matching appid takes the new bean, and its name label is
                // set before data is replaced.
                if (bean.appid != data.appid)
                {
                    return true;
                }
                nametext.text = bean.name;
                data = bean;
                break;
            case MessageConst.MSG_UI_UPDATESUBAPP:
                ObjectMessage iconMsg = msg as ObjectMessage;
                SubAppBean subappBean = iconMsg.value as SubAppBean;

                // The same appid filter applies here; on a match, data is replaced and the icon
                // shows the bean's iconTexture.
                if (data.appid != subappBean.appid)
                {
                    return true;
                }
                data = subappBean;

                RefreshRawImageTexture(icon.GetComponent<RawImage>(), subappBean.iconTexture);
                break;
        }
        return true;
    }
    void initFSM()
    {
            // Transitions map a SubAppUITranID to a SubAppUIStateID. Init can reach Local, Cloud,
            // Down, Queue, Zip or Error; Cloud leads only to Down; Zip leads to Cloud, Local or
            // Error; Delete returns to Local or Cloud.
            fsm = new FSMSystem();
            SubAppUIInitState initstate = new SubAppUIInitState(this);
            SubAppUILocalState localstate = new SubAppUILocalState(this);
            SubAppUICloudState cloudstate = new SubAppUICloudState(this);
            SubAppUIUpdateState updatestate = new SubAppUIUpdateState(this);
            SubAppUIDownState downstate = new SubAppUIDownState(this);
            SubAppUIZipState zipstate = new SubAppUIZipState(this);
            SubAppUIErrorState errorstate = new SubAppUIErrorState(this);
            SubAppUIDelState delstate = new SubAppUIDelState(this);


            initstate.AddTransition(SubAppUITranID.local, SubAppUIStateID.Local);
            initstate.AddTransition(SubAppUITranID.cloud, SubAppUIStateID.Cloud);
            initstate.AddTransition(SubAppUITranID.down, SubAppUIStateID.Down);
            initstate.AddTransition(SubAppUITranID.queue, SubAppUIStateID.Queue);
            initstate.AddTransition(SubAppUITranID.zip, SubAppUIStateID.Zip);
            initstate.AddTransition(SubAppUITranID.error, SubAppUIStateID.Error);

            localstate.AddTransition(SubAppUITranID.queue, SubAppUIStateID.Queue);
            localstate.AddTransition(SubAppUITranID.local, SubAppUIStateID.Local);
            localstate.AddTransition(SubAppUITranID.update, SubAppUIStateID.Update);

            delstate.AddTransition(SubAppUITranID.local, SubAppUIStateID.Local);
            delstate.AddTransition(SubAppUITranID.cloud, SubAppUIStateID.Cloud);

            cloudstate.AddTransition(SubAppUITranID.down, SubAppUIStateID.Down);


            downstate.AddTransition(SubAppUITranID.cloud, SubAppUIStateID.Cloud);
            downstate.AddTransition(SubAppUITranID.local, SubAppUIStateID.Local);
            downstate.AddTransition(SubAppUITranID.zip, SubAppUIStateID.Zip);
           downstate.AddTransition(SubAppUITranID.error, SubAppUIStateID.Error);

            updatestate.AddTransition(SubAppUITranID.cloud, SubAppUIStateID.Cloud);
            updatestate.AddTransition(SubAppUITranID.down, SubAppUIStateID.Down);
            updatestate.AddTransition(SubAppUITranID.local, SubAppUIStateID.Local);
            updatestate.AddTransition(SubAppUITranID.update, SubAppUIStateID.Update);
            zipstate.AddTransition(SubAppUITranID.cloud, SubAppUIStateID.Cloud);
            zipstate.AddTransition(SubAppUITranID.local, SubAppUIStateID.Local);
            zipstate.AddTransition(SubAppUITranID.error, SubAppUIStateID.Error);

            errorstate.AddTransition(SubAppUITranID.queue, SubAppUIStateID.Queue);
            errorstate.AddTransition(SubAppUITranID.local, SubAppUIStateID.Local);
            errorstate.AddTransition(SubAppUITranID.zip, SubAppUIStateID.Zip);
            errorstate.AddTransition(SubAppUITranID.down, SubAppUIStateID.Down);
             // All eight states are passed to fsm.AddState in a single call.
             RegisterState(initstate, localstate, zipstate, cloudstate, updatestate, downstate, errorstate, delstate);
    }


  /// <summary>
  /// 删除子应用
  /// </summary>

    public void deleteSubApp()
    {
        // Without data there is no appid to act on, so the call only logs.
        if (data == null)
        {
            Debug.LogError("This SubAppbean is null");
            return;
        }


        // The three messages, each keyed by appid, cancel the app's resource work, delete its
        // cached copy and remove its record. As with logout in MenuUI, onCheck blocks the
        // transaction and hands the messages to the confirm tip.
        MsgTransction trans = new MsgTransction();
        trans.AddMessage(new StringMessage(MessageConst.MSG_RES_CANCEL, data.appid),
            new StringMessage(MessageConst.MSG_UI_DEL_CACHE_SUBAPP, data.appid),
        new StringMessage(MessageConst.MSG_RES_RECORD_DEL, data.appid));
        trans.onCheck += () =>
        {
            trans.allow = false;
            TipsBean bean = new TipsBean();
            bean.buttonNames = new string[2] { "删除", "取消" };
            bean.title = "卸载子应用？";
            bean.message = "卸载的子应用可以重新下载";
            bean.yesmsgs = trans.messageQueen.ToArray();
            SendMsg(new ObjectMessage(MessageConst.MSG_UI_SHOW_TIP, bean));
        };
        trans.Start();
    }
    public void DestorySelf()
    {
        // UnRegisterSelf is given msgids, so it runs before msgids is cleared; the machine is
        // released and the GameObject destroyed last.
        Debug.Log("DestorySelf");
        data = null;
        UnRegisterSelf(this, msgids);
        msgids = null;
        fsm.release();
        Destroy(gameObject);
    }

    public void OnPointerDown(PointerEventData data)
    {
      // curtime is set only at the start of a press; further down events while the press is held
      // keep the first time.
      if(pressed == false)
      {
            curtime = Time.time;
       }
        pressed = true;
    }

    public void OnPointerUp(PointerEventData data)
    {
        // Lifting the pointer and leaving the tile both end the press the same way.
        OnReleased();
    }

    public void OnPointerExit(PointerEventData data)
    {
        OnReleased();
    }

    public void OnReleased()
    {
        pressed = false;
        
    }

    public void RegisterState(params FSMStateBase[] states)
    {
        fsm.AddState(states);
    }

    public void ChangeState(SubAppUITranID tranID)
    {
        // Transition IDs are cast to ushort for FSMSystem, and getCurState returns the current
        // state ID in that same ushort form.
        fsm.PerformTransition((ushort)tranID);
    }
    public ushort getCurState()
    {
       return fsm.CurrentStateID;
    }


    private void Update()
    {
        // CurrentState is read again for Act, so if Reason changes the state, the new state's Act
        // runs in the same frame.
        fsm.CurrentState.Reason();
        fsm.CurrentState.Act();
    }

}
