/*
 * A table of web endpoints. Each nested class pairs a static root URL with a static request type,
 * and some also hold a payload bean instance. The top-level fields set the download time-out and
 * the streaming options.
 */
using UnityEngine;
using LitJson;
public class WebConfig {
    /// <summary>
    /// 2 * 1024 * 1024 = 2097152.
    /// </summary>
    public static int STREAM_RES_MINSIZE = 2 * 1024 * 1024;
    public static bool SUPPORT_STREAM_RES = true;
    public static bool SUPPORT_HTTP_DOWNLOAD = true;
    public static float TIME_OUT = 15f;

    public class wxreqAccessToken
    {
        /// <summary>
        /// A static enum field with no initializer holds the enum's zero value until something
        /// assigns it.
        /// </summary>
        public static WebHelper.RequestType reqType;
        /// <summary>
        /// The root ends with "&amp;" or "?" so that query parameters can be appended directly.
        /// </summary>
        public static string rooturl = "https://api.weixin.qq.com/sns/oauth2/access_token?grant_type=authorization_code&";
        public RequestBean.wxAccessTokenBean wxTokenBean = new RequestBean.wxAccessTokenBean();
    }

    public class wxrefreshToken
    {
        public static WebHelper.RequestType reqType;
        public static string rooturl = "https://api.weixin.qq.com/sns/oauth2/refresh_token?grant_type=refresh_token&";
    }

    public class wxreqUserInfo
    {
        public static WebHelper.RequestType reqType;
        public static string rooturl = "https://api.weixin.qq.com/sns/userinfo?";
        public RequestBean.wxreqUserInfo wxUserInfoBean = new RequestBean.wxreqUserInfo();
    }
    public class signout
    {
        public static WebHelper.RequestType reqType;
        public static string rooturl = "http:abdi?";

    }
    public class signup
    {
        public static WebHelper.RequestType reqType;
        public static string rooturl = "http:abdi?";

    }
    public class getAllUserApp
    {
        public static string rooturl = "https://portal.example/api/weixin/allUserApp";
        /// <summary>
        /// rawpost is set here in the initializer, unlike the unassigned WeChat entries above.
        /// </summary>
        public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;

        public RequestBean.GetAppUserInfoBean getUserAppBean = new RequestBean.GetAppUserInfoBean();
    }
    public class getFreeUserApp
    {
        public static string rooturl = "https://portal.example/api/weixin/free";
        public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;
        public RequestBean.FreeAppBean getFreeAppBean = new RequestBean.FreeAppBean();
    }
    public class updateAppDownloadCount
    {
        public static string rooturl = "https://portal.example/api/down_count/add?";
        public static WebHelper.RequestType reqType;
        public CountBean countBean = new CountBean();
    }
    public class updateShareVCount
    {
        /// <summary>
        /// A fixed host and port rather than the portal domain the other endpoints use.
        /// </summary>
        public static string rooturl = "https://203.0.113.10:8005/api/share/add?";
        public static WebHelper.RequestType reqType;
        public CountBean countBean = new CountBean();
    }
    public class getAppUserInfo
    {
        public static string rooturl = "https://portal.example/api/weixin/getOneAppInfo";
        public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;
        public RequestBean.GetAppUserInfoBean appinfo = new RequestBean.GetAppUserInfoBean();
    }
    public class updateAppUserInfo
    {
        public static string rooturl = "https://portal.example/api/weixin/updateAppUseInfo";
        public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;
        public RequestBean.UploadAppUserInfoBean appinfo = new RequestBean.UploadAppUserInfoBean();
    }

    public class uploadLogFile
    {
        public static string rooturl = "https://portal.example/api/file/upload";
        public static WebHelper.RequestType reqType = WebHelper.RequestType.post;
    }

    public class saveUpdateLog
    {
        public static string rooturl = "https://portal.example/api/weixin/addLog";
        public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;
    }

}
