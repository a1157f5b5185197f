/*
 * Shows a scrolling grid of sub-app entries and handles pull-to-refresh for it. Each CREATESUBAPP
 * message carries a SubAppBean; the first one for an appid instantiates an entry prefab under the
 * grid, and later ones rebind that entry's data. When the user lets go of a drag with the content
 * more than 200 units down, the refresh animation plays, the content is pinned at -200 and
 * REFRESHCLOUDSUBAPPLIST is sent. The next CREATESUBAPP or a 10-second timer ends the refresh.
 * Delete mode, switched on and off by messages, blocks the gesture, and an error overlay's button
 * is rewired either to open network settings or to request the list again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class SubAppUI : UIControllerBase, IEndDragHandler, IPointerClickHandler
{
    private ScrollRect view;
    private Animator refreshanim = null;
    private GridLayoutGroup grid;
    private void Awake()
    {
        // msgids has to be filled before RegisterSelf, because it is the list passed in to
        // subscribe this controller.
        msgids = new ushort[]{
           MsgID.CREATESUBAPP,
           MsgID.OPENUI,
           MsgID.SUBAPPBEANCHANGE,
           MsgID.SUBAPPMSGUIDELETE,
           MsgID.SUBAPPMSGUIDELETECANCEL,
           MsgID.REFRESHERROR,
           MsgID.LISTTOLINE,
           MsgID.LINETOLIST};//指定自己接受的消息类型
        RegisterSelf(this, msgids);
        // This object must have a ScrollRect, and that ScrollRect's content must have a
        // GridLayoutGroup, or the layout messages below fail.
        view = GetComponent<ScrollRect>();
        grid = view.content.GetComponent<GridLayoutGroup>();
    }
    // Use this for initialization
    void Start()
    {
        // The refresh code reads refreshanim, which is only assigned here, so it stays null until
        // Start has run.
        refreshanim = GetUI("refreshport").GetComponentInChildren<Animator>();

        // The error overlay starts in its refresh-button form. REFRESHERROR only switches it to
        // the settings form when there is no network.
        initcustomtips();
    }

    public void OnEndDrag(PointerEventData data)
    {
        // While delete mode is on, releasing a drag never starts a refresh.
        if (!isdelmodel)
        {
            refresh();
        }
    }

    /// <summary>
    /// Set by SUBAPPMSGUIDELETE and cleared by SUBAPPMSGUIDELETECANCEL.
    /// </summary>
    private bool isdelmodel = false;

    public void OnPointerClick(PointerEventData data)
    {
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgID.CREATESUBAPP:
                // A new entry arriving counts as the end of a running refresh. refreshfinish only
                // acts while the animator is in its refresh state, so idle arrivals leave the view
                // alone.
                if (refreshanim != null)
                {
                    if (refreshanim.GetCurrentAnimatorStateInfo(0).IsName("refresh"))
                    {
                        refreshfinish();
                    }
                }
                // Assumes the message is an ObjectMessage whose value is a SubAppBean.
                ObjectMessage objmsg = msg as ObjectMessage;
                var appbean = objmsg.value as SubAppBean;
                createSubApp(appbean);
                break;

            case MsgID.SUBAPPMSGUIDELETE:
                isdelmodel = true;
                break;

            case MsgID.SUBAPPMSGUIDELETECANCEL:
                isdelmodel = false;
                break;

            case MsgID.LINETOLIST:
                // In list layout, entries are aligned left with 56 units of padding. LISTTOLINE
                // below centres them again with no padding.
                grid.childAlignment = TextAnchor.UpperLeft;
                grid.padding.left = 56;
                break;
            case MsgID.LISTTOLINE:
                grid.childAlignment = TextAnchor.UpperCenter;
                grid.padding.left = 0;
                break;
            case MsgID.REFRESHERROR:
                GetUI("Viewport/error").open();
                // Net state 0 shows the network message, and the button opens system settings. The
                // same click also restores the usual refresh tips, so the next time the overlay
                // opens it offers a refresh.
                if (Config.getNetState() == 0)
                {
                    GetUI("Viewport/error/errormsg").GetComponent<Text>().text = TipString.errors.WIFI_OPEN_DATASTREAM;
                    GetUI("Viewport/error/Button").GetComponentInChildren<Text>().text = "设置";
                    Button seticon = GetUI("Viewport/error/Button").GetComponent<Button>();
                    // Clearing the listeners first stops each error message from stacking another
                    // handler on the same button.
                    seticon.onClick.RemoveAllListeners();
                    seticon.onClick.AddListener(() => {
                        AndroidHelper.OpenNetSetting();
                        initcustomtips();
                    });
                }
                else
                {
                    initcustomtips();
                }
                break;
        }


        // Returns true for every message, including the IDs it ignores.
        return true;
    }

    /// <summary>
    /// 初始化每本书加载错误提示
    /// </summary>
    private void initcustomtips() {
        // Puts the overlay back in its default form. Its button hides the overlay and asks for the
        // cloud list again.
        GetUI("Viewport/error/errormsg").GetComponent<Text>().text = TipString.errors.GETSUBAPP_ERROR;
        GetUI("Viewport/error/Button").GetComponentInChildren<Text>().text = "刷新";
        Button seticon = GetUI("Viewport/error/Button").GetComponent<Button>();
        seticon.onClick.RemoveAllListeners();
        seticon.onClick.AddListener(() =>
        {
            GetUI("Viewport/error").close();
            SendMsg(new MessageBase(MsgID.REFRESHCLOUDSUBAPPLIST));
        });
    }

    private void refresh()
    {
        // Nothing happens until at least one entry exists, so pulling down an empty grid never
        // refreshes.
        if(cloudsubapps.Count == 0) {
            return;
        }
        // Example: the content released at y = -250 passes the -200 threshold and refreshes, while
        // -150 does nothing.
        if (view.content.GetComponent<RectTransform>().localPosition.y < -200)//下拉过程中进行刷新动画
        {
            // Skips the step while the refresh animation is already playing, so repeated drags
            // send only one request.
            if (!refreshanim.GetCurrentAnimatorStateInfo(0).IsName("refresh"))
            {
                var rt = view.content;
                var v3 = rt.GetComponent<RectTransform>().localPosition;
                Debug.Log("refresh");
                GetUI("refreshport").show();
                refreshanim.Play("refresh");
                // Pins the content at -200 and stops its momentum, so the refresh indicator stays
                // visible instead of springing back.
                rt.GetComponent<RectTransform>().localPosition = new Vector3(v3.x, -200, v3.z);
                view.StopMovement();
                ObsavelBehaviourTools.getInstance().delaySec(0.01f, () => {
                    SendMsg(new MessageBase(MsgID.REFRESHCLOUDSUBAPPLIST));//刷新
                });
                //强制结束刷新10秒
                ObsavelBehaviourTools.getInstance().delaySec(10, () => {
                    refreshfinish();
                });
            }
        }
    }

    /// <summary>
    /// 刷新完成
    /// </summary>
    private void refreshfinish() {
        if (refreshanim.GetCurrentAnimatorStateInfo(0).IsName("refresh"))
        {
            GetUI("refreshport").hide();
            refreshanim.Play("idle");
            var rt = view.content;
            var v3 = rt.GetComponent<RectTransform>().localPosition;
            rt.GetComponent<RectTransform>().localPosition = new Vector3(v3.x, 0, v3.z);
            // Puts the content back at y = 0 and sets the scroll movement type to Elastic.
            view.movementType = ScrollRect.MovementType.Elastic;
        }
    }

    /// <summary>
    /// Maps each appid to its instantiated entry, so a repeated bean updates the same entry instead
    /// of adding a duplicate.
    /// </summary>
    Dictionary<string, GameObject> cloudsubapps = new Dictionary<string, GameObject>();
    private void createSubApp(SubAppBean bean) {
        RectTransform rt = view.content;
        Debug.Log("cloudgrid.type = " + rt.name);
        GameObject subappmsgui = null;
        // Also recreates the entry when the stored object has been destroyed, because Unity's null
        // check is true for destroyed objects.
        if (!cloudsubapps.ContainsKey(bean.appid) || cloudsubapps[bean.appid] == null)
        {
            subappmsgui = GameObject.Instantiate(Resources.Load("Prefabs/controllers/UI/subappui") as GameObject, rt.transform);
            cloudsubapps[bean.appid] = subappmsgui;
            Debug.Log("Create SubAppUI"+bean.appid);
        }
        // The bean is assigned both on creation and on repeat, so the entry always shows the
        // latest data for its appid.
        cloudsubapps[bean.appid].GetComponent<SubAppMsgUI>().data = bean;
    }

    public override int MessagePriority()
    {
        return base.MessagePriority();
    }
}
