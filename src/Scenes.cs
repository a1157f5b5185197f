/*
 * Registers, by name, the builders for the three scenes the code loads and, by path, factories for
 * the five Resources it reads. Each builder makes its root controller and a Canvas, hangs that
 * scene's panels on the canvas, and ends with the shared tip panels. Make takes a parent (null for
 * the scene root) and spec strings: the first names the object and its components, and the rest
 * are child paths under it. It returns the first object, which later calls use as a parent. Bind
 * then gives serialized fields either child paths or literal values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.SceneManagement.SceneSpec;

// The engine's part of the scenes: the builders of the three scenes the code loads and the five
// Resources paths it reads. Blank placeholders only, at the paths the code looks up (GetUI,
// transform.Find, GameObject.Find, serialized fields), with the components it takes from them.
// Each is made from specs and binds (SceneSpec in the engine stand-in, which reads a bundle's
// scene the same way).
public static class Scenes
{
    /// <summary>
    /// Program.Main calls this after Configure and before Boot, so every builder and factory is in
    /// place before any controller can ask for a scene or prefab.
    /// </summary>
    public static void Register()
    {
        // The keys must match a scene's name exactly. A load under any other name finds no builder
        // here.
        SceneManager.RegisterBuilder("mainSceneugui", BuildMain);
        SceneManager.RegisterBuilder("BrowserSceneugui", BuildBrowser);
        SceneManager.RegisterBuilder("ExtendScene", BuildExtend);

        // Each path gets a factory delegate, so the object is built only when that path is
        // requested, not during Register.
        Resources.Register("Prefabs/controllers/UI/subappui", SubAppTile);
        Resources.Register("Prefabs/controllers/UI/SteamDataImage", () => Make(null, "SteamDataImage:SteamDataImage"));
        Resources.Register("Prefabs/controllers/hotfix/XluaLoader", () => Make(null, "XLuaLoader:XLuaLoader"));
        Resources.Register("Prefabs/controllers/model/StandardCube", () => Make(null, "StandardCube"));
        // The two shader paths yield bare Material objects that carry only their name.
        Resources.Register("Shaders/normal", () => new Material { name = "normal" });
        Resources.Register("Shaders/grey", () => new Material { name = "grey" });
    }

    // Login: guest / WeChat buttons (shown by MainLayerUI on 15048/15049) and the banner.
    static void BuildMain()
    {
        // The controller and the canvas are separate scene roots. The panels go under the canvas
        // that Make returns.
        Make(null, "MainSceneController:MainSceneController");
        GameObject canvas = Make(null, "Canvas:CanvasUIBehaviour");
        Make(canvas, "MainLayerUI:MainLayerUI",
            "Panel/ScrollSnap:MsgUIBehaviour,ScrollSnap",
            "~Panel/WXLoginButton:MsgUIBehaviour,Button",
            "~Panel/GuestLoginButton:MsgUIBehaviour,Button");
        Tips(canvas);
    }

    // Bookshelf: tabs, the tile grid, the detail panel and the panels reached from them.
    static void BuildBrowser()
    {
        Make(null, "BrowserSceneController:BrowserSceneController");
        // The canvas is the parent for every panel in this scene and is also passed to Tips at the
        // end.
        GameObject canvas = Make(null, "Canvas:CanvasUIBehaviour");
        Make(canvas, "BrowserMainPanelUI:BrowserMainPanelUI",
            "bottomPanel:MsgUIBehaviour", "bottomPanel/CloudButton:Toggle", "bottomPanel/ShopButton:Toggle",
            "bottomPanel/SettingButton:Toggle",
            "titlePanel:MsgUIBehaviour", "titlePanel/text:Text", "~titlePanel/cancle:CustomUIBehaviour,Button");
        GameObject grid = Make(canvas, "SubAppUI:SubAppUI,ScrollRect",
            "Viewport/content:GridLayoutGroup", "~refreshport:MsgUIBehaviour,Animator",
            "~Viewport/error:MsgUIBehaviour", "Viewport/error/errormsg:MsgUIBehaviour,Text",
            "Viewport/error/Button:MsgUIBehaviour,Button,Text");
        // ScrollRect.content is linked by hand after Make has created Viewport/content. Before
        // that, Find would return null.
        grid.GetComponent<ScrollRect>().content = (RectTransform)grid.transform.Find("Viewport/content");
        // Each of the six names is made twice, under info/text and under info/anim, giving twelve
        // Text objects with matching names.
        string[] info = { "SubApptitle", "subappversion", "subappsize", "subappreleaseid", "subappreleasedate", "subappauthorname" };
        GameObject detail = Make(canvas, "~SubAppPanelCtrl:SubAppPanelCtrl,ScrollRect",
            "title/backButton:MsgUIBehaviour,Button",
            "bottom/DownButton:MsgUIBehaviour,Button,Text", "~bottom/UpdateButton:MsgUIBehaviour,Button",
            "~bottom/StartButton:MsgUIBehaviour,Button,Text",
            "~bottom/downmodel:MsgUIBehaviour", "bottom/downmodel/pausedownButton:MsgUIBehaviour,Button",
            "bottom/downmodel/resumedownButton:MsgUIBehaviour,Button", "bottom/downmodel/replayButton:MsgUIBehaviour,Button",
            "bottom/downmodel/stopdownButton:MsgUIBehaviour,Button",
            "bottom/downmodel/downloadProgressBar:MsgUIBehaviour,Slider", "bottom/downmodel/downloadProgressBar/FillArea:Image",
            "bottom/downmodel/progresssize:MsgUIBehaviour,Text",
            "viewport/content/info/icon:MsgUIBehaviour,RawImage", "viewport/content/info/t_icon",
            "viewport/content/info/text:MsgUIBehaviour,CanvasGroup", "viewport/content/info/anim:MsgUIBehaviour,CanvasGroup",
            "viewport/content/insScrollView/Viewport/intruduction:MsgUIBehaviour,Text", "preview/list:MsgUIBehaviour");
        foreach (string s in info)
        {
            Make(detail, "viewport/content/info/text/" + s + ":Text");
            Make(detail, "viewport/content/info/anim/" + s + ":Text");
        }
        // Like the grid, the detail panel's ScrollRect gets its content only after its children
        // exist.
        detail.GetComponent<ScrollRect>().content = (RectTransform)detail.transform.Find("viewport/content");
        Make(canvas, "~UpdatePanelUI:UpdatePanelUI", "content",
            "content/insScrollView/Viewport/intruduction:MsgUIBehaviour,Text", "bottom/UpdateButton:MsgUIBehaviour,Button");
        Make(canvas, "UniWebViewUI:UniWebViewUI", "~error:MsgUIBehaviour", "error/Button:MsgUIBehaviour,Button");
        Make(canvas, "MenuUI:MenuUI",
            "title/username:MsgUIBehaviour,Text,Button", "title/userimg/img:MsgUIBehaviour,RawImage",
            "content/userdomain/LogoutButton:MsgUIBehaviour,Button", "content/userdomain/helpButton:Button",
            "content/userdomain/QAButton:Button", "buttom/versionButton:MsgUIBehaviour,Button,Text", "!buttom/versionButton/tip");
        // Bind works on the GameObject that Make returns. "slider" names the child made by the
        // "slider" spec, and the other three pairs are literal values.
        Bind(Make(canvas, "OnlyWiFiDown:SwitchMsgUI,Button", "slider"), "slider=slider", "key=OnlyWiFiDown", "maxOn=True", "defaultValue=1");
        Make(canvas, "~HelpPanelUI:HelpPanelUI");
        Make(canvas, "~QAPanelUI:QAPanelUI", "CopyButton:Button", "CallButton:Button");
        Make(canvas, "~CustomSubAppPanelUI:CustomSubAppPanelUI",
            "list/UriInputField:MsgUIBehaviour,InputField", "list/SubAppidInputField:MsgUIBehaviour,InputField",
            "SubmitButton:MsgUIBehaviour,Button");
        // the sub-app error tip (SubAppPanelErrorState closes tip 32944 = MsgIDs.SUBSCENE_COMMAND_DELETE)
        Bind(Make(canvas, "~CustomTipsUI:CustomTipsUI", "anim:CanvasGroup", "anim/title:Text", "anim/message:Text"),
            "animctrl=anim", "title=anim/title", "message=anim/message", "id=32944");
        // Tips comes last, so the tip panels are added after this scene's own panels under the
        // same canvas.
        Tips(canvas);
    }

    // AR host: the loading panel (15086/15087) and the camera-permission panel (15080).
    static void BuildExtend()
    {
        // This scene holds only the controller, the loading and permission panels, and the shared
        // tips.
        Make(null, "ExtendSceneController:ExtendSceneController");
        GameObject canvas = Make(null, "Canvas:CanvasUIBehaviour");
        Make(canvas, "~LoadingPanel:LoadingPanel");
        Make(canvas, "~AuthPanelUI:AuthPanelUI", "buttom/SettingButton:MsgUIBehaviour,Button");
        Tips(canvas);
    }

    // The panels every scene needs: error-center tips (15004, 15002) and the rotate prompt (15007,
    // sent after each load whose orientation differs).
    static void Tips(GameObject canvas)
    {
        // All three builders call this, so each scene's canvas has its own copy of these panels.
        Make(canvas, "~DialogTipUI:DialogTipUI", "div",
            "div/YesButton:MsgUIBehaviour,Button,Text", "div/NoButton:MsgUIBehaviour,Button,Text",
            "div/errortitle:MsgUIBehaviour,Text", "div/errormsg:MsgUIBehaviour,Text");
        Make(canvas, "~NotifyTipsUI:NotifyTipsUI", "Button:Button", "Button/errormsg:Text");
        Make(canvas, "~ScreenOrientationPanelUI:ScreenOrientationPanelUI,Image", "RawImage:RawImage", "Text:Text");
    }

    // The book tile prefab: SubAppMsgUI and the parts its fields name.
    static UnityEngine.Object SubAppTile()
    {
        // The tile's own root carries SubAppMsgUI and the Button, and its parts are direct
        // children.
        GameObject tile = Make(null, "subappui:SubAppMsgUI,Button", "icon:RawImage", "name:Text",
            "downmodel:CustomUIBehaviour,Image", "~delmodel:CustomUIBehaviour,Button", "errormodel:CustomUIBehaviour",
            "errormodel/message:Text");
        // "button=." binds the Button on the tile itself. downmodel and progressBar both point at
        // the downmodel child, which carries the Image.
        return Bind(tile, "button=.", "icon=icon", "nametext=name", "downmodel=downmodel", "progressBar=downmodel",
            "delmodel=delmodel", "errormodel=errormodel");
    }
}
