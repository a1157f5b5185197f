/*
 * Static application settings with compiled defaults, read from many places. BrowserDataController
 * hands extconfig.json to JsonHelper and only afterwards reads values such as open_reporter and
 * the two update spans.
 */
using LitJson;
using UnityEngine;

public class ExtConfig
{
    public static string APPID = "heph";
    public static string FREEBUCKET = "ganzhi";
    public static string VERSION = string.Empty;//下载版本号
    public static string TESTROOTURL = "http://192.168.3.202/vercache";//测试服务器
    public static string BUCKETROOTURL = "http://cdn.bucket.example/"; //内测服务器
    public static string WEBVIEWURL = "https://www.baidu.com";
    public static string APPNAME = "职路伴读";
    public static int ISTEST = 0;
    /// <summary>
    /// BrowserDataController copies both spans into PlayerPrefs after the config is loaded.
    /// </summary>
    public static float SUBAPP_CHECK_UPDATE_SPAN = 60;
    public static float APP_CHECK_UPDATE_SPAN = 60;
    public static int open_reporter = 0;
    public static string customappid = string.Empty;

    /// <summary>
    /// Compared against each SimpleSQLManager's workingName to choose the current database.
    /// </summary>
    public static string sqlversion = "ARBrowser3";

    public static string QA_QQ = string.Empty;
    public static string QA_TEL = string.Empty;

    public static string WX_APPID = "YOUR_WX_APPID";
    public static string WX_SECRET = "YOUR_WX_SECRET";

    public static int channelid;

    public static double TOKEN_EXPIRED_TIME = 2.592E6;

    public static string IOS_FREE_PRODUCT_ID = "com.sense.heph.free";

    /// <summary>
    /// Type tags of a sub-app (the values SubAppBean.type takes), read by the detail panel.
    /// </summary>
    public const ushort TAG_PREVIEW = (ushort)SubAppDataType.download;
    /// <summary>
    /// These can be const because the AppType members they copy are compile-time constants.
    /// </summary>
    public const ushort TAG_DISPLAY = AppType.LOCAL;
    public const ushort TAG_DOWNLOAD = AppType.DOWNLOAD;
    public const ushort TAG_PENDINGDOWN = AppType.PENDINGDOWN;
    public const ushort TAG_DECOMPRESS = AppType.DECOMPRESS;
}
