/*
 * Declares message ids as ushort constants, grouped under comments naming each block and its base
 * value. Some take their value from MsgIDs or OpCode instead of a literal, so their number is
 * whatever those classes define. Because each is const, each can be a case label and is fixed into
 * the code that uses it when it is compiled.
 */
using QUAROVEL;

/// <summary>
/// Message ids by name. A name sent for the same purpose as another name, or as a literal,
/// has the same value.
/// </summary>
public class MessageConst
{
    // net (9000)
    public const ushort CMD_NET_REQ_ACCESS_TOKEN_WX = 9007;
    public const ushort CMD_NET_REQ_ACCESS_TOKEN_WX_SUCCESS = 9008;
    public const ushort CMD_NET_REFRESH_TOKEN_WX = 9009;
    public const ushort CMD_NET_REQ_USERINFO_WX = 9010;
    public const ushort CMD_NET_ACTIVATE_APP_JS = 9011;
    public const ushort CMD_NET_ALLLOCAL_DATA = 9013;
    public const ushort CMD_NET_ALL_CONPANY_APP = 9014;

    // resources (6000)
    public const ushort MSG_UI_DEL_CACHE_SUBAPP = 6022;
    public const ushort CMD_APP_ALL_LOCAL = 6040;
    public const ushort CMD_APP_PRELOAD_CONFIG = 6041;
    public const ushort CMD_APP_PRELOAD_SCENE = 6042;
    public const ushort CMD_APP_INSTALL = 6043;
    public const ushort CMD_APP_CONFIG_PRELOAD_RESPONSE = 6044;
    public const ushort CMD_CORE_UPDATE_DOWN_ORDER_VER_INFO = 6045;
    public const ushort CMD_APP_UPDATE_DATA = 6046;
    /// <summary>
    /// An alias of MsgIDs.XLUA_HANDLE_ORDER, so a listener registered under either name hears
    /// messages sent under both.
    /// </summary>
    public const ushort CMD_XLUA_PRELOAD_RESPONSE = MsgIDs.XLUA_HANDLE_ORDER;

    // errors (12000)
    public const ushort RESP_USER_EXCEPTION = MsgIDs.ERROR_CENTER_HANDLEDATA_ERROR;
    public const ushort RESP_THROWEXCEPTION = MsgIDs.ERROR_CENTER_HANDLEMODULE_ERROR;

    // UI (15000)
    public const ushort MSG_UI_SHOW_CANCEL = 15002;
    public const ushort MSG_UI_HIDE_CANCEL = 15003;
    /// <summary>
    /// TipDispatcher sends dialog tips to this id. Custom tips go to the literal 15005, which has
    /// no name in this class.
    /// </summary>
    public const ushort MSG_UI_SHOW_TIP = 15004;
    /// <summary>
    /// ApplicationController sends this with the target SceneBean when a scene's orientation is not
    /// forced.
    /// </summary>
    public const ushort MSG_UI_UPDATEORIENTATION = 15007;
    public const ushort MSG_UI_UPDATEUSERINFO_OK = 15008;
    public const ushort MSG_UI_OPENURL = 15009;
    public const ushort MSG_UI_UPDATEUSERINFO_NOLOGIN = 15010;
    public const ushort MSG_UI_EXIT_MENU = 15012;
    // the log-out's 24006: UserInfoController logs the user out to the log-in scene
    public const ushort MSG_UI_OPEN_LOGIN = 24006;
    public const ushort RESP_DATAM_SHOW_BASE64ICON = 15014;
    public const ushort MSG_UI_UpdatePlaceMgr = 15015;
    public const ushort MSG_UI_DOWNSUBAPP_NOW = 15016;
    public const ushort RESP_DATAM_SHOW_URLICON = 15017;
    public const ushort RESP_DATAM_LOADED = 15018;
    public const ushort RESP_DATAM_SHOW = 15019;
    public const ushort RESP_DATAM_DELTEE = 15020;
    public const ushort RESP_DATAM_HINE = 15022;
    /// <summary>
    /// Values taken from MsgIDs or OpCode need not lie in the 15000 block, so the block comment
    /// does not tell their band.
    /// </summary>
    public const ushort MSG_UI_UPDATEAPPCONFIGINFO_OK = MsgIDs.GAMEOBJECT_ACTIVE;
    public const ushort MSG_UI_UPDATESUBAPP_INFO = OpCode.CMD_Cloudappdataupdate;
    public const ushort MSG_UI_DELSUBAPP = 15036;
    public const ushort MSG_UI_CHANGESTATE_LOCAL_AND_SAVEDATA = 15037;
    public const ushort MSG_UI_UPDATESUBAPP = OpCode.Cmd_SubAppResourceChanged;
    public const ushort MSG_UI_OPEN_SUBAPP = 15042;
    public const ushort CMD_DS_NOTICE_VIEW_REFRESH = 15058;
    public const ushort MSG_UI_QA_OPEN = 15070;
    public const ushort MSG_UI_QA_HIDE = 15071;
    public const ushort MSG_UI_HELP_OPEN = 15072;

    // data and orders (18000)
    public const ushort MSG_RES_NEWORDER = 18024;
    /// <summary>
    /// MSG_RES_NEWORDER, REQ_DATAM_CHREATEORDER and CMD_RES_PRELOAD_RES are all 18024. Registering
    /// one listener for two of them in one call adds a single node, because Register skips a
    /// listener already on the id, so the listener hears each message once.
    /// </summary>
    public const ushort REQ_DATAM_CHREATEORDER = 18024;
    public const ushort CMD_RES_PRELOAD_RES = 18024;
    public const ushort MSG_RES_CANCEL = MsgIDs.RESDOWNLOAD_DISPOSE_ORDER;
    public const ushort REQ_DATAM_DESTORYORDER = MsgIDs.STREAMRESDOWNLOAD_DISPOSE_ORDER;
    public const ushort MSG_RES_RECORD_DEL = OpCode.CMD_Cloudappdataremoveapp;

    // application (27000)
    public const ushort CMD_SWITCH_SCENE_BEGIN = 27014;
    /// <summary>
    /// These lie in the 27000-29999 range that ApplicationManager's summary gives as its band.
    /// </summary>
    public const ushort CMD_IOS_PAY_INIT = 27020;
    public const ushort CMD_IOS_PAY_IAP = 27021;
    public const ushort CMD_IOS_PAY_IAP_RESTORE = 27022;
}
