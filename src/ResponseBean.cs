using UnityEngine;
using LitJson;

/// <summary>
/// Field names must match the JSON keys exactly for LitJson mapping; do not rename them.
/// </summary>
public class ResponseBean
{
    public ResponseBean()
    {

    }

    public class GetAppInfoBean
    {
        public string openId;   //无
        public string activateTime; //激活时间
        public string lastUseTime;  //每次使用时间
        public string usedTime;     //已阅读时间
        public string useProgress;  //已使用进度
        public string percent;//已使用进度
        public string other;    //其他参数，json字符串
    }

    public class UploadLogFileBean
    {
        public int id;
        public int size;
        public string md5;
    }

    public class wxAccessTokenBean
    {
        /// <summary>
        /// A nonzero errcode means the other fields are not filled in.
        /// </summary>
        public int errcode;
        public string errmsg;
        public string access_token;
        public string openid;
        public string refresh_token;
        public string unionid;
    }

    public class refreshTokenBean
    {
        public int errcode;
        public string errmsg;
        public string access_token;
        public string openid;
        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        public int expires_in;
        public string refresh_token;
        public string scope;
    }

    public class wxreqUserInfoBean
    {
        public int errcode;            //                int      50x   优先级高
        public string errmsg;            //              string   50x   优先级高

        public int sex;     //       0   性别
        public string openid; //  string  openid
        public string province;//string  是   用户个人资料填写的省份
        public string city;//  string  是     普通用户个人资料填写的城市
        public string country;//   string  是    国家，如中国为CN
        public string headimgurl;//string  是   用户头像，最后一个数值代表正方形头像大小（有0、46、64、96、132数值可选，0代表640*640正方形头像），用户没有头像时该项为空。若用户更换头像，原有头像URL将失效。
        public string[] privilege;//string  是    用户特权信息，json 数组，如微信沃卡用户为（chinaunicom）
        public string unionid;       //string  是   只有在用户将公众号绑定到微信开放平台帐号后，才会出现该字段。
        public string nickname;//string   marquee of UI优先级低

    }

    public class getallUserAppBean
    {
        public string uid;      //用户id
        public string mid;      //框架id
        public string cid;      //子app id
        public string openid;   //设备id
        public string activateTime; //激活时间
        public string lastUseTime;  //每次使用时间
        public string usedTime;     //已阅读时间
        public string useProgress;  //已使用进度
        public string other;    //其他参数，json字符串
        public string url;      //年级服务器地址
        public string cName;    //子app名称




    }
    public class getFreeUserAppBean
    {
        public string mid;      //框架id
        public string cid;      //子app id
        public string url;      //年级服务器地址
        public string cName;    //子app名称

    }

}
