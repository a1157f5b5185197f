/*
 * Drives a tabbed browser screen: bottom-bar toggles switch tabs and rewrite the title, while two
 * registered messages put the title bar into and out of a delete mode. Start looks up the toggles
 * under bottomPanel and only then calls init, which attaches the listeners, so init depends on
 * those fields being set. Every tab switch sends SUBAPPMSGUIDELETECANCEL, which this panel also
 * handles itself, hiding the cancel button and writing the shelf title.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BrowserMainPanelUI : UIControllerBase
{
    private UnityEngine.UI.Toggle cloudbutton;
    private UnityEngine.UI.Toggle shopbutton;
    private UnityEngine.UI.Toggle settingbutton;
    public BrowserMainPanelUI()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            MsgID.SUBAPPMSGUIDELETE,
            MsgID.SUBAPPMSGUIDELETECANCEL
        };
        RegisterSelf(this, this.msgids);
    }

    // Use this for initialization
    private void Start()
    {
        MsgUIBehaviour bottomPanel = GetUI("bottomPanel");
        this.cloudbutton = bottomPanel.transform.Find("CloudButton").GetComponent<UnityEngine.UI.Toggle>();
        this.shopbutton = bottomPanel.transform.Find("ShopButton").GetComponent<UnityEngine.UI.Toggle>();
        this.settingbutton = bottomPanel.transform.Find("SettingButton").GetComponent<UnityEngine.UI.Toggle>();
        init();
    }

    private void init()
    {
        Action OnShopToggleOn = null;
        // In a test configuration (ISTEST 1) it sends 15076, the message on which
        // CustomSubAppPanelUI opens its panel.
        if (ExtConfig.ISTEST == 1)
        {
            base.SendMsg(new MessageBase(15076));
        }
        OnShopToggleOn = delegate ()
        {
            SendMsg(new StringMessage(MessageConst.MSG_UI_OPENURL, ExtConfig.WEBVIEWURL));
        };
        shopbutton.onValueChanged.AddListener(delegate (bool ison)
        {
            // Turning the shop toggle on opens WEBVIEWURL, leaves delete mode and titles the bar
            // as the shop; turning it off sends 15011 instead.
            if (ison)
            {
                OnShopToggleOn();
                SendMsg(new MessageBase(MsgID.SUBAPPMSGUIDELETECANCEL));
                GetUI("titlePanel").transform.Find("text").GetComponent<Text>().text = "书城";
            }
            else
            {
                SendMsg(new MessageBase(15011));
            }
        });
        settingbutton.onValueChanged.AddListener(delegate (bool ison)
        {
            if (ison)
            {
                SendMsg(new MessageBase(MsgID.SUBAPPMSGUIDELETECANCEL));
                GetUI("titlePanel").transform.Find("text").GetComponent<Text>().text = "我的账号";
            }
        });
        base.GetUI("titlePanel").transform.Find("cancle").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate ()
        {
            SendMsg(new MessageBase(MsgID.SUBAPPMSGUIDELETECANCEL));
        });
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            // Delete mode shows the cancel button; the cancel case hides it again and restores the
            // shelf title, so the two cases must stay paired.
            case MsgID.SUBAPPMSGUIDELETE:
                GetUI("titlePanel").transform.Find("cancle").GetComponent<CustomUIBehaviour>().show(true);
                GetUI("titlePanel").transform.Find("text").GetComponent<Text>().text = "删除";
                break;

            case MsgID.SUBAPPMSGUIDELETECANCEL:
                GetUI("titlePanel").transform.Find("cancle").GetComponent<CustomUIBehaviour>().hide(true);
                GetUI("titlePanel").transform.Find("text").GetComponent<Text>().text = "我的书架";
                break;
        }

        return true;
    }

    private void Update()
    {
    }
}
