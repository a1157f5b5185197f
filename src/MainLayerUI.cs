/*
 * Runs the main menu layer: a banner ScrollSnap auto-advances every 3 seconds, and messages show,
 * wire and hide the login buttons. show reads the stored user types and reveals one button per
 * supported type, 15049 reveals a single button by number, and 15050 hides both and unhooks their
 * listeners. Clicking a button sends message 24004 with a login type number: 0 admin, 1 guest, 2
 * WX, the same numbers 15049 uses for the guest and WX buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MainLayerUI : UIControllerBase
{
    private UnityEngine.UI.Extensions.ScrollSnap snap;
    public MainLayerUI()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            15048,
            15049,
            15050,
            QUAROVEL.MsgIDs.PROGRAM_LOGIN
        };
        RegisterSelf(this, this.msgids);
    }

    // Use this for initialization
    private void Start()
    {
        this.snap = base.GetUI("Panel/ScrollSnap").GetComponent<UnityEngine.UI.Extensions.ScrollSnap>();
        // The first change comes 3 s after Start, then every 3 s; InvokeRepeating finds
        // changeImage by name, so renaming it silently stops the carousel.
        base.InvokeRepeating("changeImage", 3f, 3f);
    }

    private void changeImage()
    {
        // Page 3 wraps back to 0, so the pages cycle 0, 1, 2, 3, 0 and so on.
        if (this.snap.CurrentPage() == 3)
        {
            this.snap.ChangePage(0);
            return;
        }
        this.snap.NextScreen();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 15048:
                // Asks 24009 for a result through a callback; the buttons are set up only when the
                // callback's first value is -999.
                base.SendMsg(new EventMessage(24009, new Action<object[]>(delegate (object[] objs)
                {
                    if ((int)objs[0] == -999)
                    {
                        this.show();
                    }
                }), new object[0]));
                break;

            case 15049:
                {
                    IntegerMessage integerMessage = msg as IntegerMessage;
                    switch (integerMessage.value)
                    {
                        // 0 shows nothing, 1 the guest button and 2 the WX button; other values
                        // are ignored.
                        case 0:
                            break;
                        case 1:
                            base.GetUI("Panel/GuestLoginButton").show();
                            break;

                        case 2:
                            base.GetUI("Panel/WXLoginButton").show();
                            break;
                    }
                    break;
                }
            case 15050:
                Debug.Log("mainmenuLoggedin");
                base.GetUI("Panel/WXLoginButton").hide();
                base.GetUI("Panel/GuestLoginButton").hide();
                // After 15050, clicks on either button no longer send a login message until show
                // wires them again.
                base.GetUI("Panel/WXLoginButton").GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.WXLogin));
                base.GetUI("Panel/GuestLoginButton").GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.GuestLogin));
                break;

            case QUAROVEL.MsgIDs.PROGRAM_LOGIN:
                this.show();
                break;
        }

        return true;
    }

    public void show()
    {
        // a listener added by an earlier show is removed first, so one click logs in once
        base.GetUI("Panel/WXLoginButton").GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.WXLogin));
        base.GetUI("Panel/GuestLoginButton").GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.GuestLogin));
        base.GetUI("Panel/WXLoginButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.WXLogin));
        base.GetUI("Panel/GuestLoginButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.GuestLogin));

        // Each stored type shows at most its own button: GuestUser the guest button and
        // ThirdPartyUser the WX button; AccountUser and AdminUser show nothing.
        DataBase dataBase = new DataBase("usertypelist");
        UserType[] userTypes = dataBase.Value as UserType[];
        for (int i = 0; i < userTypes.Length; i++)
        {
            UserType userType = userTypes[i];
            switch (userType)
            {
                case UserType.AccountUser:
                    break;
                case UserType.AdminUser:
                    break;
                case UserType.GuestUser:
                    base.GetUI("Panel/GuestLoginButton").show();
                    break;
                case UserType.ThirdPartyUser:
                    base.GetUI("Panel/WXLoginButton").show();
                    break;
            }
        }
    }

    public void WXLogin()
    {
        base.SendMsg(new IntegerMessage(24004, 2));
    }

    public void GuestLogin()
    {
        base.SendMsg(new IntegerMessage(24004, 1));
    }

    public void AdminLogin()
    {
        base.SendMsg(new IntegerMessage(24004, 0));
    }

    private void Update()
    {
    }
}
