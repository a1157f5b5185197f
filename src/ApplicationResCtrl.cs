/*
 * Turns app-level requests into resource orders and posts each one to the resource system as
 * CMD_RES_PRELOAD_RES. Awake registers the four command ids this controller answers. HandleMessage
 * picks a builder by id, merges the requester's completion ids into the order and sends it.
 * Config, scene and hotfix-bundle orders read local files keyed by the packet id, and a scene
 * order is chained to a hotfix order when that file exists. Install requests build a download
 * order from an AppDataBean, and two more builders fetch or load an app's four description files
 * and send their own orders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ApplicationResCtrl : ResourceController
{
    void Awake()
    {
        // These are the ids given to RegisterSelf, so a new case in HandleMessage also needs its
        // id added here.
        msgids = new ushort[] {
           MessageConst.CMD_APP_ALL_LOCAL,
            MessageConst.CMD_APP_PRELOAD_CONFIG,
           MessageConst.CMD_APP_PRELOAD_SCENE,
            MessageConst.CMD_APP_INSTALL,

       };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    /// <summary>
    /// Each order case expects an OrderMessage, and INSTALL expects an ObjectMessage carrying an
    /// AppDataBean. With any other message type the as-cast yields null and the next member access
    /// throws. Returns true for every id.
    /// </summary>
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {

            case MessageConst.CMD_APP_PRELOAD_CONFIG:
                OrderMessage message_app_config = msg as OrderMessage;
                ResLoadOrder order_config = CreateAppConfigLoadOrder(message_app_config.creatorID);
                // The requester's ids are appended after the builder's own
                // CMD_APP_CONFIG_PRELOAD_RESPONSE, so both are in the list.
                order_config.OrderFinishTargetMsgID.AddRange(message_app_config.orderfinishMsgID);
                SendMsg(new ObjectMessage(MessageConst.CMD_RES_PRELOAD_RES, order_config));
                break;
            case MessageConst.CMD_APP_PRELOAD_SCENE:
                OrderMessage message_app_script = msg as OrderMessage;
                ResLoadOrder order_scene = CreateAppSceneLoadOrder(message_app_script.creatorID);
                ResLoadOrder order_xlua = null;
                // The hotfix file is looked up by the same creator id. When it exists, a hotfix
                // order is chained behind the scene order through next.
                if (File.Exists(Config.appidToHotfixFile(message_app_script.creatorID)))
                {
                    order_xlua = CreateAppXluaBundleLoadOrder(message_app_script.creatorID);
                    order_scene.next = order_xlua;
                }
                // Only the scene order gets the requester's ids and only it is sent. The chained
                // hotfix order keeps just its own CMD_XLUA_PRELOAD_RESPONSE.
                order_scene.OrderFinishTargetMsgID.AddRange(message_app_script.orderfinishMsgID);
                SendMsg(new ObjectMessage(MessageConst.CMD_RES_PRELOAD_RES, order_scene));
                break;
            case MessageConst.CMD_APP_ALL_LOCAL:
                OrderMessage message_app_hotfixs = msg as OrderMessage;
                // There is no existence check here, so the order is sent with whatever resources
                // the builder put in it.
                ResLoadOrder order_xlua_all = CreateAppXluaBundleLoadOrder(message_app_hotfixs.creatorID);
                order_xlua_all.OrderFinishTargetMsgID.AddRange(message_app_hotfixs.orderfinishMsgID);
                SendMsg(new ObjectMessage(MessageConst.CMD_RES_PRELOAD_RES, order_xlua_all));
                break;
            case MessageConst.CMD_APP_INSTALL:
                ObjectMessage resObj = msg as ObjectMessage;
                AppDataBean resBean = resObj.value as AppDataBean;
                // The builder sends its own order, so the returned value is not used here.
                CreateInstallAppResDownOrder(resBean);
                break;

        }
        return true;
    }

    /// <summary>
    /// 获取app配置文件的加载请求
    /// </summary>
    /// <param name="packetid">包编号</param>
    /// <returns></returns>
    private ResLoadOrder CreateAppConfigLoadOrder(string packetid)
    {

        // One text resource is read from the packet's config path and named by the packet id.
        ResLoadOrder loadconfigorder = new ResLoadOrder();
        ResloadInfo appconfiginfo = new ResloadInfo();
        appconfiginfo.path = Config.packetidToConfigPath(packetid);
        appconfiginfo.resname = packetid;
        appconfiginfo.type = InfoType.TextInfo;
        // Tags are appended with +=, so any tag already on the info or the order stays in front of
        // this marker.
        appconfiginfo.Tag += "@appresconfig";
        loadconfigorder.needhandleRes.Add(appconfiginfo);
        loadconfigorder.CreatorID = packetid;
        loadconfigorder.autoStartTask = true;
        loadconfigorder.autoAssignTask = true;
        loadconfigorder.tag += "@appresconfig";
        loadconfigorder.needsave = false;
        // This response id always comes first in the list, and HandleMessage appends the
        // requester's ids after it.
        loadconfigorder.OrderFinishTargetMsgID.Add(MessageConst.CMD_APP_CONFIG_PRELOAD_RESPONSE);
        return loadconfigorder;
    }
    private ResLoadOrder CreateAppXluaBundleLoadOrder(string packetid)
    {

        ResLoadOrder loadconfigorder = new ResLoadOrder();

        string xlualocalpath = Config.appidToHotfixFile(packetid);
        // Without the file the resource list stays empty, but the creator id, tag, flags and
        // completion id are still set.
        if (File.Exists(xlualocalpath))
        {
            XluaLoadInfo xluaBundleinfo = new XluaLoadInfo();
            xluaBundleinfo.path = xlualocalpath;
            xluaBundleinfo.resname = "xlua.bundle";
            // The data id joins the packet id and a suffix. For example, packet "demo" gives
            // "demo&xlua", which differs from the scene bundle's "demo&scene".
            xluaBundleinfo.dataid = packetid + "&xlua";
            xluaBundleinfo.type = InfoType.ABInfo;
            xluaBundleinfo.Tag += "@apphotfix";
            loadconfigorder.needhandleRes.Add(xluaBundleinfo);
        }
        loadconfigorder.CreatorID = packetid;
        loadconfigorder.tag += "@xlua";
        loadconfigorder.autoStartTask = true;
        loadconfigorder.autoAssignTask = true;
        loadconfigorder.needsave = false;
        loadconfigorder.OrderFinishTargetMsgID.Add(MessageConst.CMD_XLUA_PRELOAD_RESPONSE);
        return loadconfigorder;
    }
    /// <summary>
    /// 获取app场景资源的加载请求
    /// </summary>
    /// <param name="packetid"></param>
    /// <returns></returns>
    public ResLoadOrder CreateAppSceneLoadOrder(string packetid)
    {
        // Unlike the other builders, this one is public. The scene file is loaded as an asset
        // bundle through a WWW load task. The order carries no completion id of its own, so the
        // only ids it reports are those a caller adds.
        ResLoadOrder loadscriptorder = new ResLoadOrder();
        ResloadInfo appscriptinfo = new ResloadInfo();

        appscriptinfo.path = Config.appidToSceneFile(packetid);
        appscriptinfo.taskType = TaskType.WWWLoadTask;
        appscriptinfo.type = InfoType.ABInfo;
        appscriptinfo.dataid = packetid + "&scene";
        appscriptinfo.resname = packetid;
        appscriptinfo.Tag += "@app@scene";
        loadscriptorder.CreatorID = packetid;
        loadscriptorder.needhandleRes.Add(appscriptinfo);
        loadscriptorder.autoStartTask = true;
        loadscriptorder.autoAssignTask = true;
        loadscriptorder.needsave = false;
        return loadscriptorder;
    }
    /// <summary>
    /// 获取子app软件资源的下载请求
    /// </summary>
    /// <param name="bean"></param>
    /// <returns></returns>
    private DownloadOrderBase CreateInstallAppResDownOrder(AppDataBean bean)
    {
        UnityEngine.Debug.Log("CreateInstallAppResDownOrder = " + bean.Packetid);
        // The version info starts from the packet id and takes the bean's Url as its root url.
        PacketVerInfo appsoftresinfo = new PacketVerInfo(bean.Packetid);
        appsoftresinfo.Rooturl = bean.Url;
        appsoftresinfo.Tag += "@app";
        appsoftresinfo.packetid = bean.Packetid;
        // Contains matches anywhere in the string, not only at the start. A url with neither
        // scheme, such as a local path, gets the WWW download task, while http and https urls keep
        // the type's default task.
        if (!bean.Url.Contains("http://") && !bean.Url.Contains("https://"))
        {
            appsoftresinfo.Rooturl = bean.Url;
            appsoftresinfo.taskType = TaskType.WWWDownTask;
        }
        DownloadOrderBase appinstallorder = new DownloadOrderBase();
        appinstallorder.autoStartTask = true;
        appinstallorder.needhandleRes.Add(appsoftresinfo);//+子app基础版资源
        appinstallorder.CreatorID = bean.Packetid;
        appinstallorder.autoAssignTask = true;
        // Updates for this order are reported under CMD_CORE_UPDATE_DOWN_ORDER_VER_INFO, and no
        // finish id is set.
        appinstallorder.updateOrderTargetMsgID.Add(MessageConst.CMD_CORE_UPDATE_DOWN_ORDER_VER_INFO);

        UnityEngine.Debug.Log("addPreprocessOrder = " + appsoftresinfo.url);
        // The order is sent from here, so every call starts the request, and the returned order is
        // the same object that was sent.
        ObjectMessage msg = new ObjectMessage(MessageConst.CMD_RES_PRELOAD_RES, appinstallorder);
        SendMsg(msg);

        return appinstallorder;
    }

    //创建app数据的下载任务
    private StreamDataOrder CreateAppConfigdataOrder(AppDataBean bean)
    {
        UnityEngine.Debug.Log("CreateSubAppConfigdataOrder");
        StreamDataOrder appconfigorder = new StreamDataOrder();
        appconfigorder.CreatorID = bean.Packetid;
        SubAppConfigInfo appconfigdatainfo = new SubAppConfigInfo();
        appconfigdatainfo.url = bean.Url + "/" + Config.packetidToConfig(bean.Packetid) + "/appinfo.txt";
        appconfigdatainfo.resname = "appinfo.txt";
        appconfigdatainfo.dataid = bean.Packetid;
        // Each tag pairs a kind marker with the packet id. For packet "demo" this gives
        // "@config@demo" here and "@texture@demo" for the icon.
        appconfigdatainfo.Tag += "@config@" + bean.Packetid;
        appconfigdatainfo.type = InfoType.TextInfo;
        appconfigdatainfo.taskType = TaskType.StreamDataTask;
        appconfigdatainfo.isCookiesEnable = true;
        ResloadInfo appicondatainfo = new ResloadInfo();
        appicondatainfo.url = bean.Url + "/" + Config.packetidToConfig(bean.Packetid) + "/appicon.png";
        appicondatainfo.resname = "appicon.png";
        appicondatainfo.dataid = bean.Packetid;
        appicondatainfo.Tag += "@texture@" + bean.Packetid;
        appicondatainfo.type = InfoType.TextureInfo;
        appicondatainfo.taskType = TaskType.StreamDataTask;
        appicondatainfo.isCookiesEnable = true;
        SubAppReleaseInfo appreleaseinfo = new SubAppReleaseInfo();
        appreleaseinfo.url = bean.Url + "/" + Config.packetidToConfig(bean.Packetid) + "/releaseinfo.txt";
        appreleaseinfo.dataid = bean.Packetid;
        appreleaseinfo.resname = "releaseinfo.txt";
        appreleaseinfo.Tag += "@release@" + bean.Packetid;
        appreleaseinfo.type = InfoType.TextInfo;
        appreleaseinfo.taskType = TaskType.StreamDataTask;
        appreleaseinfo.isCookiesEnable = true;
        ResloadInfo appreadmeinfo = new ResloadInfo();
        appreadmeinfo.url = bean.Url + "/" + Config.packetidToConfig(bean.Packetid) + "/readme.txt";
        appreadmeinfo.resname = "readme.txt";
        appreadmeinfo.dataid = bean.Packetid;
        appreadmeinfo.Tag += "@readme@" + bean.Packetid;
        appreadmeinfo.type = InfoType.TextInfo;
        appreadmeinfo.taskType = TaskType.StreamDataTask;
        appreadmeinfo.isCookiesEnable = true;
        // Resources are queued in this order: readme, appinfo, icon, release info.
        appconfigorder.needhandleRes.Add(appreadmeinfo);
        appconfigorder.needhandleRes.Add(appconfigdatainfo);
        appconfigorder.needhandleRes.Add(appicondatainfo);
        appconfigorder.needhandleRes.Add(appreleaseinfo);
        appconfigorder.autoStartTask = true;
        appconfigorder.autoAssignTask = true;
        // Updates arrive as CMD_APP_UPDATE_DATA. No finish id is set, and the order is sent from
        // this method.
        appconfigorder.updateOrderTargetMsgID.Add(MessageConst.CMD_APP_UPDATE_DATA);
        ObjectMessage msg = new ObjectMessage(MessageConst.CMD_RES_PRELOAD_RES, appconfigorder);
        SendMsg(msg);
        return appconfigorder;
    }
    //创建app本地简介的加载任务
    private ResLoadOrder CreateAppConfigLoadOrder(AppDataBean bean)
    {
        UnityEngine.Debug.Log("CreateSubAppConfigdataOrder");
        // This is the local counterpart of the download builder above: the same four files are
        // read with WWW load tasks from paths under bean.Url.
        ResLoadOrder appconfig = new ResLoadOrder();
        // The "@info" suffix gives this order a creator id separate from other orders for the same
        // packet, e.g. "demo@info".
        appconfig.CreatorID = bean.Packetid + "@info";
        appconfig.autoStartTask = true;
        appconfig.needsave = false;
        SubAppConfigInfo appconfigdatainfo = new SubAppConfigInfo();
        // Path.Combine adds a separator after bean.Url when it lacks one, and the rest of the path
        // is joined with '/' as written.
        appconfigdatainfo.path = Path.Combine(bean.Url, Config.packetidToConfig(bean.Packetid) + "/appinfo.txt");
        UnityEngine.Debug.Log(appconfigdatainfo.path);
        appconfigdatainfo.dataid = bean.Packetid;
        appconfigdatainfo.Tag += "@config@" + bean.Packetid;
        appconfigdatainfo.type = InfoType.TextInfo;
        appconfigdatainfo.taskType = TaskType.WWWLoadTask;
        SubAppConfigInfo appicondatainfo = new SubAppConfigInfo();
        appicondatainfo.path = Path.Combine(bean.Url, Config.packetidToConfig(bean.Packetid) + "/appicon.png");
        appicondatainfo.dataid = bean.Packetid;
        appicondatainfo.Tag += "@texture@" + bean.Packetid;
        appicondatainfo.type = InfoType.TextureInfo;
        appicondatainfo.taskType = TaskType.WWWLoadTask;
        SubAppReleaseInfo appreleaseinfo = new SubAppReleaseInfo();
        appreleaseinfo.path = Path.Combine(bean.Url, Config.packetidToConfig(bean.Packetid) + "/releaseinfo.txt");
        appreleaseinfo.dataid = bean.Packetid;
        appreleaseinfo.Tag += "@release@" + bean.Packetid;
        appreleaseinfo.type = InfoType.TextInfo;
        appreleaseinfo.taskType = TaskType.WWWLoadTask;
        ResloadInfo appreadmeinfo = new ResloadInfo();
        appreadmeinfo.path = Path.Combine(bean.Url, Config.packetidToConfig(bean.Packetid) + "/readme.txt");
        appreadmeinfo.dataid = bean.Packetid;
        appreadmeinfo.Tag += "@readme@" + bean.Packetid;
        appreadmeinfo.type = InfoType.TextInfo;
        appreadmeinfo.taskType = TaskType.WWWLoadTask;
        // The queue order differs from the download builder: readme, release info, appinfo, icon.
        appconfig.needhandleRes.Add(appreadmeinfo);
        appconfig.needhandleRes.Add(appreleaseinfo);
        appconfig.needhandleRes.Add(appconfigdatainfo);
        appconfig.needhandleRes.Add(appicondatainfo);
        appconfig.updateOrderTargetMsgID.Add(MessageConst.CMD_APP_UPDATE_DATA);
        appconfig.autoAssignTask = true;
        appconfig.autoStartTask = true;
        ObjectMessage msg = new ObjectMessage(MessageConst.CMD_RES_PRELOAD_RES, appconfig);
        SendMsg(msg);
        return appconfig;
    }
}
