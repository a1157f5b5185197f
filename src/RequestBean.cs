/*
 * Describes request payloads. The outer class pairs a request id with an error priority. The
 * nested classes are field sets for outgoing calls, and most preset mid from ExtConfig when an
 * instance is created.
 */
using LitJson;

public class RequestBean
{
    public string reqid;
    public ErrorPriority errorPriority;

    public RequestBean()
    {

    }

    public RequestBean(string reqid, ErrorPriority errorPriority)
    {
        this.reqid = reqid;
        this.errorPriority = errorPriority;
    }

    public class wxAccessTokenBean
    {
        /// <summary>
        /// The string fields start empty rather than null.
        /// </summary>
        public string appid = string.Empty;
        public string code = string.Empty;
        public string secret = string.Empty;

    }

    public class refreshTokenBean
    {
        public string appid = string.Empty;
        public string refresh_token = string.Empty;

    }

    public class GetAppUserInfoBean
    {
        /// <summary>
        /// The initializer copies APPID when the bean is constructed, so a later change to
        /// ExtConfig.APPID affects only beans built after it.
        /// </summary>
        public string mid = ExtConfig.APPID;
        public string cid = string.Empty;
        public string union_id = string.Empty;
    }

    public class UploadAppUserInfoBean
    {
        public string mid = ExtConfig.APPID;
        public string cid = string.Empty;
        public string unionId = string.Empty;
        public string openId = string.Empty;
        public string useProgress = string.Empty;
        public string usedTime = string.Empty;
        public string other = string.Empty;
    }

    public class LoginBean
    {
        public bool isVideo = false;

        public bool isFree = false;

        public string mid = ExtConfig.APPID;
        public string union_id = string.Empty;
    }

    public class SaveLogBean
    {
        public string mid = ExtConfig.APPID;

        public string union_id = string.Empty;

        public string file_id = string.Empty;
    }

    public class wxreqUserInfo
    {
        public string access_token = string.Empty;
        public string openid = string.Empty;
    }

    public class FreeAppBean
    {
        /// <summary>
        /// Uses the free bucket id instead of APPID.
        /// </summary>
        public string mid = ExtConfig.FREEBUCKET;
    }
}
