/*
 * Turns error messages into tip beans and decides how each one is shown. Every registered message
 * is expected to be an ObjectMessage carrying a MessageException. HandleMessage wraps it in an
 * ErrorTipsBean, and DispatchError picks a handler by error category. The handler sets the tip
 * type, title, text, buttons and follow-up messages from the id of the original failing message.
 * Only beans still marked isSystemCtrl afterwards are sent as SHOW_TIP; handlers that attach the
 * error to a sub-app clear that flag, so the sub-app shows the error instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QUAROVEL;
public class ErrorCenterController : ErrorControllerBase
{
    void Awake()
    {
        msgids = new ushort[]{MsgIDs.ERROR_CENTER_HANDLEAPPLICATION_ERROR,
			                   MsgIDs.ERROR_CENTER_HANDLEDATA_ERROR,
			                   MsgIDs.ERROR_CENTER_HANDLEDATABASE_ERROR,
			                   MsgIDs.ERROR_CENTER_HANDLEIO_ERROR,
			                   MsgIDs.ERROR_CENTER_HANDLEMODULE_ERROR,
			                   MsgIDs.ERROR_CENTER_HANDLEDOWNLOAD_ERROR,
			                   MsgIDs.ERROR_CENTER_HANDLENET_ERROR,
			                   MsgIDs.ERROR_CENTER_HANDLERES_ERROR,
                               MsgIDs.ERROR_CENTER_HANDLEBASIC_ERROR
        };
        RegisterSelf(this, msgids);
    }
    /// <summary>
    /// Precondition: msg is an ObjectMessage whose value is a MessageException.
    /// </summary>
    public override bool HandleMessage(MessageBase msg)
	{
        ObjectMessage objmsg = msg as ObjectMessage;
        MessageException exception = objmsg.value as MessageException;
        TipsBean bean = new ErrorTipsBean(exception);
        // The handler runs before the isSystemCtrl test because it may clear that flag.
        DispatchError(msg, bean);
        if (bean.isSystemCtrl)
        {
            SendMsg(new ObjectMessage(MsgIDs.SHOW_TIP, bean));
        }
        return true;
    }
    void DispatchError(MessageBase msg, TipsBean bean)
    {
        switch (msg.msgID)
        {
            case MsgIDs.ERROR_CENTER_HANDLEAPPLICATION_ERROR:
                HandleApplicationError(bean);
                break;
            case MsgIDs.ERROR_CENTER_HANDLEDATA_ERROR:
                HandleDataError(bean);
                break;
            // Database, IO and module errors get no extra handling and are shown with the bean's
            // defaults.
            case MsgIDs.ERROR_CENTER_HANDLEDATABASE_ERROR:
                break;
            case MsgIDs.ERROR_CENTER_HANDLEIO_ERROR:
                break;
            case MsgIDs.ERROR_CENTER_HANDLEMODULE_ERROR:
                break;
            case MsgIDs.ERROR_CENTER_HANDLEDOWNLOAD_ERROR:
                HandleDownloadError(bean);
                break;
            case MsgIDs.ERROR_CENTER_HANDLENET_ERROR:
                HandleNetError(bean);
                break;
            case MsgIDs.ERROR_CENTER_HANDLERES_ERROR:
                HandleResError(bean);
                break;
            // Basic errors share the resource-error handler.
            case MsgIDs.ERROR_CENTER_HANDLEBASIC_ERROR:
                HandleResError(bean);
                break;
            default:
                break;
        }
    }
    void HandleApplicationError(TipsBean msg)
    {
        MessageException exception = (msg as ErrorTipsBean).messageException;
        switch (exception.errorentry.errormsg.msgID)
        {
            default:
                break;

        }
    }
    /// <summary>
    /// Login-state errors become a two-button dialog, and a sub-app list failure becomes a custom
    /// tip; other data errors keep their defaults.
    /// </summary>
    void HandleDataError(TipsBean msg)
    {
        MessageException exception = (msg as ErrorTipsBean).messageException;
        switch (exception.errorentry.errormsg.msgID)
        {
            case MsgIDs.LOGIN_STATE_ERROR:
			case MsgIDs.PROGRAM_LOGIN_STATE_ERROR:
			case MsgIDs.APP_MANAGER_LOGIN_STATE_ERROR:
                // The tip type lives on the exception's error entry, not on the bean.
                exception.errorentry.tiptype = ErrorTipType.dialogTip;
                msg.buttonNames = new string[] { "重试","取消" };
                msg.message = TipString.errors.LOGIN_ERROR;
                msg.title = "登陆失败";
                break;
            case MsgIDs.GET_SUB_APPS_STATE_ERROR:
                exception.errorentry.tiptype = ErrorTipType.customTip;
                msg.message = TipString.errors.GETSUBAPP_ERROR;

                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Handles only DOWNLOAD_ERROR from a task whose tag contains "packet". That error becomes a
    /// custom tip with the SUBSCENE_COMMAND_DELETE id and a message chosen by the downloader error
    /// id, and it is attached to the owning sub-app.
    /// </summary>
    void HandleDownloadError(TipsBean msg)
    {
        ErrorTipsBean errorbean = msg as ErrorTipsBean;
        MessageException exception = errorbean.messageException;
        switch (exception.errorentry.errormsg.msgID)
        {
            case MsgIDs.DOWNLOAD_ERROR:
                // For this id, errorentry.info must be a DownResTask.
                DownResTask downresTask = exception.errorentry.info as DownResTask;
                if (downresTask.tag.Contains("packet"))
                {
                    exception.errorentry.tiptype = ErrorTipType.customTip;
                    errorbean.id = MsgIDs.SUBSCENE_COMMAND_DELETE;
                    // An unlisted errorid leaves the message as ErrorTipsBean set it.
                    switch (downresTask.errorid)
                    {
                        case DownloaderErrorID.reserror:
                            errorbean.message = TipString.errors.HTTP_RES_ERROR;
                            break;
                        case DownloaderErrorID.httperror:
                            errorbean.message = TipString.errors.HTTP_ERROR;
                            break;
                        case DownloaderErrorID.timeout:
                            errorbean.message = TipString.errors.HTTP_TIMEOUT;
                            break;
                        case DownloaderErrorID.rangeerror:
                            errorbean.message = TipString.errors.HTTP_RANGE_ERROR;
                            break;
                        default:
                            break;
                    }
                    // For "verinfo" tasks only the part of CreatorID before '@' names the packet,
                    // e.g. "p1@x" gives "p1"; other packet tasks use the whole CreatorID.
                    string packetId = downresTask.CreatorID;
                    if (downresTask.tag.Contains("verinfo"))
                    {
                        errorbean.title = "配置文件下载错误";
                        packetId = downresTask.CreatorID.Split('@')[0];
                    }
                    else
                    {
                        errorbean.title = "网络错误";
                    }

                    // GET_SUB_APP calls back with the looked-up sub-app in objs[0]. A found one is
                    // marked ERRPR and holds this bean; a null one is skipped.
                    SendMsg(new EventMessage(MsgIDs.GET_SUB_APP, (objs) =>
                    {
                        SubAppBean bean = objs[0] as SubAppBean;
                        if (bean != null)
                        {
                            bean.type = AppType.ERRPR;
                            bean.errorbean = errorbean;
                        }
                    }, packetId));
                    // Cleared so that HandleMessage does not also raise a SHOW_TIP for this error.
                    errorbean.isSystemCtrl = false;
                }
                break;
            default:
                break;

        }
    }
    void HandleNetError(TipsBean msg)
    {
        MessageException exception = (msg as ErrorTipsBean).messageException;
        switch (exception.errorentry.errormsg.msgID)
        {
            
            // Token expiry marks the stored user bean as expired and sends LOGIN, then shows a
            // notify tip with no yes-action; offline, the text becomes the no-network tip.
            case MsgIDs.TOKENEXPIRE_CODE:
                DataBase userData = new DataBase("userbean");
                UserInfoBean userbean = userData.Value as UserInfoBean;
                userbean.tokenexpired = 1;
                SendMsg(new MessageBase(MsgIDs.LOGIN));
                exception.errorentry.tiptype = ErrorTipType.notifyTip;
                msg.message = TipString.errors.LOGIN_ERROR;
                msg.title = "登陆失败";
                msg.yesmsgs = null;
                if (Config.getNetState() == (int)NetworkReachability.NotReachable)
                {
                    msg.message = TipString.errors.NONETWORK_TIP;
                }
                break;
            case MsgIDs.LOGIN_ERROR:
            case MsgIDs.BASIC_DATA_ERROR:
                // Login and basic-data failures become a two-button dialog whose nomsgs always
                // resend PROGRAM_LOGIN. Offline, the buttons change, and yesmsgs send
                // PROGRAM_LOGIN and then SHOW_GALLERY.
                exception.errorentry.tiptype = ErrorTipType.dialogTip;
                msg.buttonNames = new string[] { "重试", "取消" };
                msg.message = TipString.errors.LOGIN_ERROR;
                msg.title = "登陆失败";
                if (Config.getNetState() == (int)NetworkReachability.NotReachable)
                {
                    msg.message = TipString.errors.NONETWORK_TIP;
                    msg.buttonNames = new string[] { "设置网络", "取消"};
                    msg.nomsgs = new MessageBase[] { new MessageBase(MsgIDs.PROGRAM_LOGIN)};
                    msg.yesmsgs = new MessageBase[] { new MessageBase(MsgIDs.PROGRAM_LOGIN), new MessageBase(MsgIDs.SHOW_GALLERY) };
                }
                else
                {
                    msg.nomsgs = new MessageBase[] { new MessageBase(MsgIDs.PROGRAM_LOGIN)};
                }

                break;
            case MessageConst.CMD_NET_ALLLOCAL_DATA:
            case MessageConst.CMD_NET_ALL_CONPANY_APP:
                // Local-data and company-app fetch failures both become a custom tip under a fixed
                // id.
                exception.errorentry.tiptype = ErrorTipType.customTip;
                msg.id = -870986;
                break;
            default:
                break;

        }
    }
    /// <summary>
    /// Handles only RES_HANDLE_ERROR, whose errorentry.info must be a TaskBase. A failed packet
    /// decompression, or a failed scene config or hotfix load, is attached to the sub-app and shown
    /// by it as a delete-command custom tip. A failed user-head load only changes the message and
    /// drops yesmsgs, so it stays a system tip.
    /// </summary>
    void HandleResError(TipsBean msg)
    {
        ErrorTipsBean errorbean = msg as ErrorTipsBean;
        MessageException exception = errorbean.messageException;
        switch (exception.errorentry.errormsg.msgID)
        {
            case MsgIDs.RES_HANDLE_ERROR:
                TaskBase task = exception.errorentry.info as TaskBase;
                switch (task.type)
                {
                    case TaskType.DecompressTask:
                        if (task.tag.Contains("packet"))
                        {
                            SendMsg(new EventMessage(MsgIDs.GET_SUB_APP, (objs) =>
                            {
                                SubAppBean bean = objs[0] as SubAppBean;
                                if (bean != null)
                                {
                                    bean.type = AppType.ERRPR;
                                    bean.errorbean = errorbean;
                                }
                            }, task.CreatorID.Split('@')[0]));
                            exception.errorentry.tiptype = ErrorTipType.customTip;
                            errorbean.id = MsgIDs.SUBSCENE_COMMAND_DELETE;
                            errorbean.title = "安装无法进行";
                            errorbean.message = "继续或取消会清除错误资源";
                            errorbean.isSystemCtrl = false;
                        }
                        break;
                    case TaskType.WWWLoadTask:
                        if (task.tag.Contains("sceneconfig") || task.tag.Contains("scenehotfix"))
                        {
                            SendMsg(new EventMessage(MsgIDs.GET_SUB_APP, (objs) =>
                            {

                                // A missing sub-app is skipped, as in the other GET_SUB_APP
                                // callbacks.
                                SubAppBean bean = objs[0] as SubAppBean;
                                if (bean != null)
                                {
                                    bean.type = AppType.ERRPR;
                                    bean.errorbean = errorbean;
                                }
                            }, task.CreatorID.Split('@')[0]));
                            exception.errorentry.tiptype = ErrorTipType.customTip;
                            errorbean.id = MsgIDs.SUBSCENE_COMMAND_DELETE;
                            errorbean.title = "安装配置错误";
                            // The message is left empty, so only the title describes this error.
                            errorbean.message = string.Empty;
                            errorbean.isSystemCtrl = false;
                        }else if(task.tag.Contains("userhead"))
                        {
                            errorbean.message = "用户信息获取失败";
                            errorbean.yesmsgs = null;
                        }
                        break;
                  default:break;
                }
                break;
            default:
                break;

        }
    }
}
