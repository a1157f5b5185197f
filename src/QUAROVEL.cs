/*
 * Named numeric ids and key strings shared between controllers, grouped by thousands ranges.
 * MsgIDs gives each message a name. Some names reuse OpCode or MessageConst values, so a message
 * sent under either name reaches the same listeners. The numbers are constants, so code built
 * against them carries the values in directly and must be rebuilt when one changes. PlayerPrefsKey
 * holds the strings under which the check-update spans are stored.
 */
namespace QUAROVEL
{
    /// <summary>
    /// Message ids by name (hot update, download orders, error centre).
    /// </summary>
    public class MsgIDs
    {
        // download (3000)
        public const ushort DOWNLOAD_ASSIGN_TASK = OpCode.CMD_DowmloadControllerRegisterTask;
        /// <summary>
        /// Like the line above, these take their values from OpCode. Each name and its OpCode
        /// counterpart are one message id, not two.
        /// </summary>
        public const ushort DOWNLOAD_BEGAIN_TASK = OpCode.CMD_DowmloadControllerStartTask;
        public const ushort DOWNLOAD_PAUSE_TASK = OpCode.CMD_DowmloadControllerPauseTask;
        public const ushort DOWNLOAD_TO_CLEAR_CACHE = OpCode.CMD_DowmloadControllerStopAll;
        /// <summary>
        /// This is a literal, unlike its neighbours. If it equalled one of the OpCode values here,
        /// both names would reach the same listeners.
        /// </summary>
        public const ushort DOWNLOAD_RESTART_TASK = 3006;
        /// <summary>
        /// This is also an OpCode alias, so the download error id is whatever that command's value
        /// is.
        /// </summary>
        public const ushort DOWNLOAD_ERROR = OpCode.CMD_DowmloadControllerRequestTaskForSError;

        // resources (6000)
        public const ushort RES_HANDLE_ERROR = 6005;
        public const ushort STREAMDOWNLOAD_VERCONFIG = 6021;

        // error centre (12000)
        public const ushort SHOW_TIP = 12003;
        /// <summary>
        /// There is one handler id for each error category, numbered consecutively from 12006
        /// (application) to 12014 (basic).
        /// </summary>
        public const ushort ERROR_CENTER_HANDLEAPPLICATION_ERROR = 12006;
        public const ushort ERROR_CENTER_HANDLEDATA_ERROR = 12007;
        public const ushort ERROR_CENTER_HANDLEDATABASE_ERROR = 12008;
        public const ushort ERROR_CENTER_HANDLEDOWNLOAD_ERROR = 12009;
        public const ushort ERROR_CENTER_HANDLEIO_ERROR = 12010;
        public const ushort ERROR_CENTER_HANDLEMODULE_ERROR = 12011;
        public const ushort ERROR_CENTER_HANDLERES_ERROR = 12012;
        public const ushort ERROR_CENTER_HANDLENET_ERROR = 12013;
        public const ushort ERROR_CENTER_HANDLEBASIC_ERROR = 12014;
        // the menu's "not logged in" and the log-in scene's "show the log-in buttons again"
        public const ushort LOGIN = MessageConst.MSG_UI_UPDATEUSERINFO_NOLOGIN;
        /// <summary>
        /// The value is in the UI range (15000) even though it sits in the error-centre group.
        /// </summary>
        public const ushort PROGRAM_LOGIN = 15051;
        public const ushort SHOW_GALLERY = 12022;
        // the failed WeChat request the net error carries: access token, user info, refresh
        public const ushort LOGIN_ERROR = MessageConst.CMD_NET_REQ_ACCESS_TOKEN_WX_SUCCESS;
        /// <summary>
        /// Both this and TOKENEXPIRE_CODE reuse request ids from MessageConst, so the error is
        /// named after the request that failed.
        /// </summary>
        public const ushort BASIC_DATA_ERROR = MessageConst.CMD_NET_REQ_USERINFO_WX;
        public const ushort TOKENEXPIRE_CODE = MessageConst.CMD_NET_REFRESH_TOKEN_WX;
        /// <summary>
        /// The login-state errors take 12026 to 12029, one per flow: login, program login, app
        /// manager and sub-app list.
        /// </summary>
        public const ushort LOGIN_STATE_ERROR = 12026;
        public const ushort PROGRAM_LOGIN_STATE_ERROR = 12027;
        public const ushort APP_MANAGER_LOGIN_STATE_ERROR = 12028;
        public const ushort GET_SUB_APPS_STATE_ERROR = 12029;

        // UI (15000)
        public const ushort GAMEOBJECT_ACTIVE = 15026;

        // download orders (18000)
        public const ushort RESDOWNLOAD_QUEREN_ORDER = 18029;
        /// <summary>
        /// The plain download order lifecycle runs from 18029 to 18042. 18038 and 18040 have no
        /// name here.
        /// </summary>
        public const ushort RESDOWNLOAD_START_ORDER = 18030;
        public const ushort RESDOWNLOAD_PAUSE_ORDER = 18031;
        public const ushort RESDOWNLOAD_RESTART_ORDER = 18032;
        public const ushort RESDOWNLOAD_DONE_TASK = 18033;
        public const ushort RESDOWNLOAD_DISPOSE_ORDER = 18034;
        public const ushort RESDOWNLOAD_CLEAR_ALL_DATA = 18035;
        public const ushort RESDOWNLOAD_HANDLE_ORDER = 18036;
        public const ushort RESDOWNLOAD_ORDER_CLEAR_ALL_CACHE = 18037;
        public const ushort RESDOWNLOAD_DONE_ORDER = 18039;
        public const ushort RESDOWNLOAD_ORDER_FINISHED = 18041;
        public const ushort QUERY_ORDER_PROGRESS = 18042;
        /// <summary>
        /// The stream order set repeats the same steps from 18043 to 18052. It has
        /// DONE_ORDER_FROM_CACHE where the plain set has DONE_ORDER, and it has no FINISHED or
        /// QUERY id.
        /// </summary>
        public const ushort STREAMRESDOWNLOAD_QUEREN_ORDER = 18043;
        public const ushort STREAMRESDOWNLOAD_START_ORDER = 18044;
        public const ushort STREAMRESDOWNLOAD_RESTART_ORDER = 18045;
        public const ushort STREAMRESDOWNLOAD_PAUSE_ORDER = 18046;
        public const ushort STREAMRESDOWNLOAD_DONE_TASK = 18047;
        public const ushort STREAMRESDOWNLOAD_DONE_ORDER_FROM_CACHE = 18048;
        public const ushort STREAMRESDOWNLOAD_DISPOSE_ORDER = 18049;
        public const ushort STREAMRESDOWNLOAD_CLEAR_ALL_DATA = 18050;
        public const ushort STREAMRESDOWNLOAD_ORDER_CLEAR_ALL_CACHE = 18051;
        public const ushort STREAMRESDOWNLOAD_HANDLE_ORDER = 18052;
        /// <summary>
        /// This id is far outside both order blocks above.
        /// </summary>
        public const ushort GET_SUB_APP = 18087;

        // hot update and lua (30000)
        public const ushort XLUA_HANDLE_ORDER = 30003;
        public const ushort ADD_SUBAPP_TO_UPDATELIST = 30015;
        /// <summary>
        /// The app and sub-app update checks and custom Lua orders take consecutive ids from 30101
        /// to 30113.
        /// </summary>
        public const ushort GET_NEW_APP = 30101;
        public const ushort GET_NEW_APP_STOP_CHECK = 30102;
        public const ushort APP_VERCONFIG = 30103;
        public const ushort DISABLE_APP_CHECK = 30104;
        public const ushort ENABLE_APP_CHECK = 30105;
        public const ushort START_SUBAPP_UPDATE_CHECK = 30106;
        public const ushort STOP_SUBAPP_UPDATE_CHECK = 30107;
        public const ushort CANCEL_CURRENT_RESORDER = 30108;
        public const ushort CUSTOM_LUA_LOAD_ASSIGN_ORDER = 30109;
        public const ushort CUSTOM_LUA_CLEAR_ORDER = 30110;
        public const ushort CUSTOM_LUA_LOAD_HANDLE_ORDER = 30111;
        public const ushort CUSTOM_XLUA_REGISTER = 30112;
        public const ushort Custom_XLUA_UNREGIST = 30113;

        // a tip id (custom tips inside the sub-app panel), not a message
        public const ushort SUBSCENE_COMMAND_DELETE = 32944;
    }

    /// <summary>
    /// PlayerPrefs keys; BrowserDataController writes the same literals.
    /// </summary>
    public class PlayerPrefsKey
    {
        /// <summary>
        /// Each value matches its constant's name. Stored values are found by this exact string, so
        /// changing it would leave earlier saved spans unread.
        /// </summary>
        public const string APP_CHECK_UPDATE_SPAN = "APP_CHECK_UPDATE_SPAN";
        public const string SUBAPP_CHECK_UPDATE_SPAN = "SUBAPP_CHECK_UPDATE_SPAN";
    }
}
