/*
 * Sends WX token and user-info requests and reports the replies through the callback carried by
 * each NetMessage. The token request runs on CMD_NET_REQ_ACCESS_TOKEN_WX_SUCCESS with the message
 * param as the code. The refresh request runs on CMD_NET_REFRESH_TOKEN_WX with the param as the
 * refresh token, and the user-info request uses a bean built by the caller. Each success delegate
 * checks the reply the same way: an empty list or a non-zero errcode on the first entry becomes a
 * MessageException for HandleError, and the callback is skipped.
 */
using System;
using System.Collections.Generic;

public class NetWXUserController : NetControllerBase
{
    void Awake()
    {
        msgids = new ushort[] {
            MessageConst.CMD_NET_REQ_ACCESS_TOKEN_WX,
            MessageConst.CMD_NET_REQ_ACCESS_TOKEN_WX_SUCCESS,
            MessageConst.CMD_NET_REQ_USERINFO_WX,
            MessageConst.CMD_NET_REFRESH_TOKEN_WX
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            // CMD_NET_REQ_ACCESS_TOKEN_WX itself starts no request here.
            case MessageConst.CMD_NET_REQ_ACCESS_TOKEN_WX:
                break;
            case MessageConst.CMD_NET_REQ_ACCESS_TOKEN_WX_SUCCESS:
                NetMessage codemsg = msg as NetMessage;
                // The param must be a string code, because any other type makes null the code that
                // is sent.
                reqAccessToken(msg, codemsg.param as string, codemsg.callback);
                break;
            case MessageConst.CMD_NET_REFRESH_TOKEN_WX:
                NetMessage refreshmsg = msg as NetMessage;
                refreshToken(msg, refreshmsg.param as string, refreshmsg.callback);
                break;
            case MessageConst.CMD_NET_REQ_USERINFO_WX:
                NetMessage userinfomsg = msg as NetMessage;
                reqUserInfo(msg, userinfomsg.param as RequestBean.wxreqUserInfo, userinfomsg.callback);
                break;
            default:
                break;
        }
        return true;
    }
    public void reqAccessToken(MessageBase msg, string wxcode, Action<object> callback)
    {
        RequestBean.wxAccessTokenBean param = new RequestBean.wxAccessTokenBean();
        // The app id and secret come from ExtConfig, so only the code varies per call.
        param.appid = ExtConfig.WX_APPID;
        param.code = wxcode;
        param.secret = ExtConfig.WX_SECRET;
        Action<List<ResponseBean.wxAccessTokenBean>> successcallback = delegate (List<ResponseBean.wxAccessTokenBean> ufbs)
         {
             // Only the first entry's errcode is checked. For example, a reply whose first entry
             // has errcode 0 passes, and the callback receives the whole list rather than just
             // that entry.
             if (ufbs.Count == 0 || ufbs[0].errcode != 0)
             {
                 MessageException e = new MessageException();
                 e.errorentry = new ErrorHandleEntry();
                 e.errorentry.errormsg = msg;
                 // The error entry records the original message and the node that GetSelfNode
                 // returns for its id.
                 e.errorentry.errornode = GetSelfNode(msg.msgID);
                 HandleError(e);
                 return;
             }

             callback(ufbs);
         };

        WebHelper.wxreqAccessToken<RequestBean.wxAccessTokenBean, ResponseBean.wxAccessTokenBean>(GetInstanceID().ToString(), param, successcallback);
    }

    public void refreshToken(MessageBase msg, string refreshtoken, Action<object> callback)
    {
        RequestBean.refreshTokenBean param = new RequestBean.refreshTokenBean();
        // The refresh request carries only the app id and the refresh token, with no secret.
        param.appid = ExtConfig.WX_APPID;
        param.refresh_token = refreshtoken;
        Action<List<ResponseBean.refreshTokenBean>> successcallback = delegate (List<ResponseBean.refreshTokenBean> ufbs)
        {
            if (ufbs.Count == 0 || ufbs[0].errcode != 0)
            {
                MessageException e = new MessageException();
                e.errorentry = new ErrorHandleEntry();
                e.errorentry.errormsg = msg;
                e.errorentry.errornode = GetSelfNode(msg.msgID);
                HandleError(e);
                return;
            }

            callback(ufbs);
        };

        WebHelper.wxrefreshToken<RequestBean.refreshTokenBean, ResponseBean.refreshTokenBean>(GetInstanceID().ToString(), param, successcallback);
    }

    public void reqUserInfo(MessageBase msg, RequestBean.wxreqUserInfo wxb, Action<object> callback)
    {
        Action<List<ResponseBean.wxreqUserInfoBean>> successcallback = delegate (List<ResponseBean.wxreqUserInfoBean> ufbs)
        {
            if (ufbs.Count == 0 || ufbs[0].errcode != 0)
            {
                MessageException e = new MessageException();
                e.errorentry = new ErrorHandleEntry();
                e.errorentry.errormsg = msg;
                e.errorentry.errornode = GetSelfNode(msg.msgID);
                HandleError(e);
                return;
            }
            callback(ufbs);
        };
        // The bean is passed on unchanged, and this method adds no fields to it.
        WebHelper.wxreqUserInfo<RequestBean.wxreqUserInfo, ResponseBean.wxreqUserInfoBean>(GetInstanceID().ToString(), wxb, successcallback);
    }
}
