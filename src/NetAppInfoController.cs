/*
 * Fetches app lists over the network and turns the replies into AppInfoBean lists for the caller.
 * Each command carries a NetMessage with a request bean and a callback. The handler gives
 * WebHelper a success delegate, which maps the response list and passes the result to the callback
 * as an object. Apps from the all-user request are marked as owned and keep their usage data,
 * while free apps are marked not owned and keep only ids, name and url.
 */
using System;
using System.Collections.Generic;

public class NetAppInfoController : NetControllerBase
{
    void Awake()
    {
        msgids = new ushort[] {
            MessageConst.CMD_NET_ACTIVATE_APP_JS,
            MessageConst.CMD_NET_ALLLOCAL_DATA,
            MessageConst.CMD_NET_ALL_CONPANY_APP,
        };
        RegisterSelf(this, msgids);
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MessageConst.CMD_NET_ACTIVATE_APP_JS:
                break;
            case MessageConst.CMD_NET_ALLLOCAL_DATA:
                //列出全部公司app
                NetMessage alluserappmsg = msg as NetMessage;
                // The param must be a LoginBean, because any other type reaches the request as
                // null.
                getAllUserApp(alluserappmsg, alluserappmsg.param as RequestBean.LoginBean, alluserappmsg.callback);
                break;
            case MessageConst.CMD_NET_ALL_CONPANY_APP:
                NetMessage freeappmsg = msg as NetMessage;
                getFreeUserApp(freeappmsg, freeappmsg.param as RequestBean.FreeAppBean, freeappmsg.callback);
                break;
        }
        return true;
    }

    public void getAllUserApp(MessageBase msg, RequestBean.LoginBean param, Action<object> callback)
    {
        // The caller's callback runs only through this success delegate, and nothing in this class
        // calls it when a request fails.
        Action<List<ResponseBean.getallUserAppBean>> successcallback = delegate (List<ResponseBean.getallUserAppBean> list)
        {
            callback(this.getAllUserAppFinish(msg, list));
        };
        WebHelper.getAllUserApp<RequestBean.LoginBean, ResponseBean.getallUserAppBean>(GetInstanceID().ToString(), param, successcallback);

    }

    private List<AppInfoBean> getAllUserAppFinish(MessageBase msg, List<ResponseBean.getallUserAppBean> userapps)
    {
        List<AppInfoBean> list = new List<AppInfoBean>();
        // Entries that are null or have an empty mid are skipped, so the result can be shorter
        // than the reply. An empty reply gives an empty list, never null.
        for (ushort i = 0; i < userapps.Count; i++)
        {
            ResponseBean.getallUserAppBean getallUserAppBean = userapps[i];
            if (getallUserAppBean == null || string.IsNullOrEmpty(getallUserAppBean.mid))
            {
                continue;
            }
            AppInfoBean appinfo = new AppInfoBean();
            appinfo.Cid = getallUserAppBean.cid;
            appinfo.Mid = getallUserAppBean.mid;

            appinfo.Cname = getallUserAppBean.cName;
            appinfo.Url = getallUserAppBean.url;
            appinfo.ActivateTime = getallUserAppBean.activateTime;
            appinfo.LastUseTime = getallUserAppBean.lastUseTime;
            appinfo.UseProgress = getallUserAppBean.useProgress;
            appinfo.UsedTime = getallUserAppBean.usedTime;
            appinfo.Openid = getallUserAppBean.openid;
            appinfo.Other = getallUserAppBean.other;
            // Has is true for every app from this request, while the free-app mapping below sets
            // it false.
            appinfo.Has = true;
            list.Add(appinfo);
        }


        return list;
    }

    private void getFreeUserApp(MessageBase msg, RequestBean.FreeAppBean param, Action<object> callback)
    {
        UnityEngine.Debug.Log("getFreeUserAppBean");
        Action<List<ResponseBean.getFreeUserAppBean>> successcallback = delegate (List<ResponseBean.getFreeUserAppBean> list)
        {
            UnityEngine.Debug.Log("getFreeUserAppBean = " + list.Count);
            // The callback receives the mapped List<AppInfoBean>, not the raw response list logged
            // above.
            callback(this.getFreeUserAppFinish(msg, list));
        };
        WebHelper.getFreeUserApp<RequestBean.FreeAppBean, ResponseBean.getFreeUserAppBean>(GetInstanceID().ToString(), param, successcallback);

    }

    private List<AppInfoBean> getFreeUserAppFinish(MessageBase msg, List<ResponseBean.getFreeUserAppBean> freeapps)
    {
        List<AppInfoBean> list = new List<AppInfoBean>();
        for (ushort i = 0; i < freeapps.Count; i++)
        {
            ResponseBean.getFreeUserAppBean appfreebean = freeapps[i];
            if (appfreebean == null || string.IsNullOrEmpty(appfreebean.mid))
            {
                continue;
            }
            AppInfoBean appinfo = new AppInfoBean();
            appinfo.Cid = appfreebean.cid;
            appinfo.Mid = appfreebean.mid;

            appinfo.Cname = appfreebean.cName;
            appinfo.Url = appfreebean.url;
            // Free apps carry no activation or usage fields, so those AppInfoBean members keep
            // their defaults.
            appinfo.Has = false;
            list.Add(appinfo);
        }
        UnityEngine.Debug.Log("getFreeUserAppBean");
        return list;
    }

    public override void HandleError(MessageException e)
    {
        base.HandleError(e);
    }
}
