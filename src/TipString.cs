/*
 * Holds the user-facing Chinese message texts as instance fields of the nested TipsBean, with one
 * shared instance in TipString.errors. Callers read a text as TipString.errors plus the field
 * name. The fields are public and not readonly, so any code can replace a text at run time, and
 * every later reader then sees the change.
 */
using UnityEngine;

public class TipString  {
    public class TipsBean
    {
        /// <summary>
        /// The texts cover application errors, network prompts, sub-application install and version
        /// problems, login, logout and quit prompts, low storage and download failures.
        /// </summary>
        public string SYSTEM_ERROR = "应用错误,请重启应用";
        public string SYSTEM_WARNING = "应用发现异常";
        public string WIFI_OPEN_DATASTREAM = "不慌~去设置一下网络";
        public string WIFI_CLOSE_DATASTREAM = "您正在使用移动网络，是否继续下载？";
        public string NONETWORK_TIP = "未检测到网络连接,请连接网络";
        public string SUBAPP_ERROR = "子应用发生错误";
        public string SUBAPP_WARNING = "子应用有异常";
        public string SUBAPP_VERSION_ERROR = "子应用版本与主应用不兼容";
        public string LOGIN_TIMEOUT = "登录超时";
        public string LOGIN_ERROR = "登录错误";
        public string LOGIN_WARNING = "登录异常";
        public string LOGIN_NETWORK_ERROR = "网络连接失败,请连接网络";
        public string GETSUBAPP_ERROR = "不慌~试试刷新界面";
        public string GETWXINFO_ERROR = "微信数据解析失败,是否重新获取？";
        public string DELAPP_TIP = "是否删除子应用？";
        public string INSTALL_SUBAPP_OVERRIDE_TIP = "检测到已存在该子应用，是否继续？";
        public string INSTALL_SUBAPP_OVERRIDEDOWN_TIP = "检测到该子应用正在下载，是否继续？";
        public string INSTALL_SUBAPP_OVERRIDEINTALL_TIP = "检测到该子应用正在安装，请稍后再试";
        public string INSTALL_SUBAPP_TIP = "该子应用正在安装";
        public string LOGOUT_TIP = "是否退出当前帐号并关闭程序?";
        public string QUIT_TIP = "是否退出?";
        public string BACK_BROWSER_TIP = "是否返回主应用?";
        public string HARD_DISK_TIP = "本地容量不足";
        public string DOWN_SUBAPP_ERROR = "下载子应用出错";
        public string DOWN_SUBAPP_WARNING = "下载子应用发生异常";
        public string HTTP_TIMEOUT = "下载超时，请点击重试";
        public string HTTP_CONNECTION_TIMEOUT = "连接资源超时，请点击重试";
        public string HTTP_ABORTED = "下载出错，已取消";
        public string HTTP_ERROR = "网络异常，请点击重试";
        public string HTTP_RANGE_ERROR = "服务器没有资源片段返回";
        public string HTTP_RES_ERROR = "资源出错，请点击重试";

        public string INIT_REMOTE_ECHO = "子应用正在下载或检测更新";
        public string INIT_REMOTE_NONE = "服务器不存在该资源";
    }

    /// <summary>
    /// Created when the class is initialized; it is the only TipsBean instance here, so all readers
    /// share the same texts.
    /// </summary>
    public static TipsBean errors = new TipsBean();
}
