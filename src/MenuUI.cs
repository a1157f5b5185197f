/*
 * Drives the menu's user header, its logout, help, QA and version buttons, all through the shared
 * message bus. Awake registers three message IDs, then Start runs init, which reads the stored
 * "userbean" record and fills the header. A logged-in user gets their name and avatar, or a
 * download order for the avatar whose result comes back as MSG_UI_UPDATEUSERINFO_OK. Anyone else
 * gets a login prompt that opens login and exits the menu. HandleMessage later rewrites the same
 * header and the version button as messages arrive, clearing the title button's listeners before
 * binding new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MenuUI : UIControllerBase
{
    private string setting ;

    void Awake()
    {
        setting = string.Empty;
        // These are the IDs HandleMessage answers. RegisterSelf runs in Awake, before Start calls
        // init, so the reply to an avatar order made in init has a registered receiver.
        msgids = new ushort[]
            {
                    MessageConst.MSG_UI_UPDATEUSERINFO_OK,
                    MessageConst.MSG_UI_UPDATEAPPCONFIGINFO_OK,
                    MessageConst.MSG_UI_UPDATEUSERINFO_NOLOGIN
            };
        RegisterSelf(this, msgids);
    }
    void Start()
    {
        init();
    }
    private void init()
    {
        // With no user record stored, init returns here, so the logout, help, QA and version
        // wiring below is skipped as well.
        DataBase db = new DataBase("userbean");
        if (db.Value == null)
        {
            return;
        }
        UserInfoBean bean = db.Value as UserInfoBean;
        // Logout is wired before the token check, so it is bound whatever the login state.
        GetUI("content/userdomain/LogoutButton").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            logout();
        });
        // A tokenexpired value of 0 marks a live session; any other value falls to the login
        // prompt.
        if (bean.tokenexpired == 0)
        {
            //登录状态
            GetUI("title/username").GetComponent<Text>().text = bean.username;
            if (bean.headImgTexture != null)
            {
                GetUI("title/userimg/img").GetComponent<RawImage>().texture = (bean.headImgTexture) as Texture2D;
            }
            else
            {
                // With no cached texture, the avatar is fetched from bean.headimgurl, and the
                // loaded texture is applied later in HandleMessage.
                CreateUserConfigdataOrder(bean);
            }
        }
        else
        {
            //非登录状态
            GetUI("title/username").GetComponent<Text>().text = "点击登录";
            // Login opens first and the menu exits second; HandleMessage binds the same pair of
            // messages in two places.
            GetUI("title/username").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                SendMsg(new MessageBase(MessageConst.MSG_UI_OPEN_LOGIN));
                SendMsg(new MessageBase(MessageConst.MSG_UI_EXIT_MENU));
            });
        }
        // The label shows the "version" PlayerPrefs key, and PlayerPrefs.GetString gives an empty
        // string when that key is absent.
        GetUI("buttom/versionButton").GetComponentInChildren<Text>().text = PlayerPrefs.GetString("version");
        Button helpButton = transform.Find("content/userdomain/helpButton").GetComponent<Button>();
        helpButton.onClick.AddListener(delegate ()
        {
            SendMsg(new MessageBase(MessageConst.MSG_UI_HELP_OPEN));
        });

        Button qaButton = transform.Find("content/userdomain/QAButton").GetComponent<Button>();
        qaButton.onClick.AddListener(delegate ()
        {
            SendMsg(new MessageBase(MessageConst.MSG_UI_QA_OPEN));
        });

        // For channel 1 with user type 1, the help button is hidden, but its listener stays
        // attached.
        if(ExtConfig.channelid==1 && bean.type==1)
        {
            transform.Find("content/userdomain/helpButton").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Account switch goes through a transaction: onCheck blocks it and moves the queued exit-menu
    /// and logout (24006) messages into the confirm tip, so they are sent only if the user confirms.
    /// </summary>
    private void logout()
    {
         MsgTransction trans = new MsgTransction();
         trans.AddMessage(new MessageBase(MessageConst.MSG_UI_EXIT_MENU));
         trans.AddMessage(new MessageBase(MessageConst.MSG_UI_OPEN_LOGIN));
         trans.onCheck += () =>
         {
             trans.allow = false;
             TipsBean bean = new TipsBean();
             bean.buttonNames = new string[2] { "切换", "取消" };
             bean.title = "确认切换？";
             bean.message = "切换帐号会结束子应用的下载";
             bean.yesmsgs = trans.messageQueen.ToArray();
             SendMsg(new ObjectMessage(MessageConst.MSG_UI_SHOW_TIP, bean));
         };
         trans.Start();
    }
    /// <summary>
    /// Every path returns true, including the early exit and any ID not listed.
    /// </summary>
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MessageConst.MSG_UI_UPDATEUSERINFO_OK:
                ObjectMessage okmsg = msg as ObjectMessage;
                // The avatar order's ResloadInfo carries the loaded texture in its data field.
                ResloadInfo resload = okmsg.value as ResloadInfo;

                Texture2D tex = (resload.data) as Texture2D;
                GetUI("title/username").GetComponent<Button>().onClick.RemoveAllListeners();
                // The record is read again here rather than kept from init; with none stored, the
                // message is consumed and the header text is left as it was.
                DataBase db = new DataBase("userbean");
                if (db.Value == null)
                {
                    return true;
                }

                UserInfoBean bean = db.Value as UserInfoBean;
                // Logged in shows the name and the new texture; otherwise the login prompt is
                // bound again on the cleared button.
                if (bean.tokenexpired == 0)
                {
                    GetUI("title/username").GetComponent<Text>().text = bean.username;
                    GetUI("title/userimg/img").GetComponent<RawImage>().texture = tex;
                }
                else
                {
                    GetUI("title/username").GetComponent<Text>().text = "点击登录";
                    GetUI("title/username").GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        SendMsg(new MessageBase(MessageConst.MSG_UI_OPEN_LOGIN));
                        SendMsg(new MessageBase(MessageConst.MSG_UI_EXIT_MENU));
                    });
                }


                break;
            case MessageConst.MSG_UI_UPDATEAPPCONFIGINFO_OK:
                ObjectMessage objMsg = msg as ObjectMessage;
                AppConfigInfo appinfo = objMsg.value as AppConfigInfo;
                MsgUIBehaviour versionButton = GetUI("buttom/versionButton");
                // The tip badge on the version button turns on whenever this message arrives.
                versionButton.transform.Find("tip").gameObject.SetActive(true);
                // each check that finds the newer build answers again: one listener, one page
                versionButton.GetComponent<Button>().onClick.RemoveAllListeners();
                versionButton.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    // Example: Build 120 on platform android gives
                    // webview/download/index.html?120&android. That path is resolved relative to
                    // ExtConfig.BUCKETROOTURL, so if the root lacks a trailing slash, its last
                    // path segment is replaced.
                    string url = "webview/download/index.html?" + appinfo.Build + "&" + appinfo.platform;
                    var uri = new System.Uri(new System.Uri(ExtConfig.BUCKETROOTURL), url);
                    SendMsg(new StringMessage(MessageConst.MSG_UI_OPENURL, uri.AbsoluteUri));
                });

                // MSG_UI_UpdatePlaceMgr is sent on every config update, after the button is
                // rewired.
                SendMsg(new MessageBase(MessageConst.MSG_UI_UpdatePlaceMgr));

                break;
            case MessageConst.MSG_UI_UPDATEUSERINFO_NOLOGIN:
                GetUI("title/username").GetComponent<Text>().text = "点击登录";
                // the listener init or an earlier message added goes first: one click, one login
                GetUI("title/username").GetComponent<Button>().onClick.RemoveAllListeners();
                GetUI("title/username").GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    SendMsg(new MessageBase(MessageConst.MSG_UI_OPEN_LOGIN));
                    SendMsg(new MessageBase(MessageConst.MSG_UI_EXIT_MENU));
                });
                break;
        }

        return true;
    }


    /// <summary>
    /// 抽出下载头像的方法
    /// </summary>
    ResLoadOrder CreateUserConfigdataOrder(UserInfoBean bean)
       {
        Debug.Log("CreateUserConfigdataOrder\n bean.Headimgurl=" + bean.headimgurl);
           // Builds an order holding a single texture load for bean.headimgurl, with CreatorID set
           // to the object name plus "@icon". Its completion is routed back as
           // MSG_UI_UPDATEUSERINFO_OK.
           ResLoadOrder order = new ResLoadOrder();
           order.CreatorID = gameObject.name + "@icon";
           ResloadInfo resload = new ResloadInfo();
           resload.path = bean.headimgurl;
           resload.Tag += "@userhead";
           resload.type = InfoType.TextureInfo;
           order.needhandleRes.Add(resload);
           // Both auto flags are set before the order goes out in MSG_RES_NEWORDER; init ignores
           // the returned order.
           order.autoAssignTask = true;
           order.autoStartTask = true;
           order.updateOrderTargetMsgID.Add(MessageConst.MSG_UI_UPDATEUSERINFO_OK);
           SendMsg(new ObjectMessage(MessageConst.MSG_RES_NEWORDER, order));
           return order;
       }

    private void Update()
    {

    }





}
