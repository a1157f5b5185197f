/*
 * Builds the orders that load, download or fetch a sub-app's files and hands each to the download
 * controller with CMD_DowmloadControllerRegisterOrder. 6035, 6036 and 6034 load the config, the
 * scene bundle with an optional xlua bundle, or the xlua bundle alone, and add the requester's
 * finish ids. ADDZIPIDNET downloads the app package and passes each item to PacketResCtrl as 6020
 * for install. 6037 fetches the app's info files, remotely for cloud and import apps and from a
 * local root for custom ones.
 */
using System.Collections.Generic;
using DG.Tweening;
using System.IO;
using UnityEngine.Networking;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class SubAppResCtrl : ResourceController
{
    void Awake()
    {
        msgids = new ushort[]{
            6034,
            6035,
            6036,
            MsgID.ADDZIPIDNET,
            6037
        };

        RegisterSelf(this, msgids);

        ConvertInstance();

    }

    public override bool HandleMessage (MessageBase msg)
    {
        
        switch (msg.msgID)
        {
            case 6035:
                {
                    var cmsg = msg as OrderMessage;
                    // This overload takes a string and does not send the order, so the caller can
                    // add the requester's finish ids first.
                    var order = CreateSubAppConfigLoadOrder(cmsg.creatorID);
                    order.OrderFinishTargetMsgID.AddRange(cmsg.orderfinishMsgID);
                    var orderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order);
                    SendMsg(orderMsg);
                }
                break;
            case 6036:
                {
                    var cmsg = msg as OrderMessage;
                    var order = CreateSubAppSceneLoadOrder(cmsg.creatorID);


                    ResLoadOrder xluaLoadServiceOrder = null;
                    // With a hotfix bundle on disk, the xlua load is chained after the scene load;
                    // only the scene order gets the requester's finish ids, while the xlua order
                    // keeps XLUA_HANDLE_ORDER.
                    if (File.Exists(Config.appidToHotfixFile(cmsg.creatorID)))
                    {
                        //有热更bundle新增流程

                        xluaLoadServiceOrder = CreateSubAppXluaBundleLoadOrder(cmsg.creatorID);

                        order.next = xluaLoadServiceOrder;
                    }

                    order.OrderFinishTargetMsgID.AddRange(cmsg.orderfinishMsgID);
                    var orderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order);
                    SendMsg(orderMsg);
                }
                break;
            case 6034:
                {
                    var cmsg = msg as OrderMessage;
                    var order = CreateSubAppXluaBundleLoadOrder(cmsg.creatorID);
                    // The xlua order's own XLUA_HANDLE_ORDER finish id stays first, followed by
                    // the requester's.
                    order.OrderFinishTargetMsgID.AddRange(cmsg.orderfinishMsgID);
                    var orderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order);
                    SendMsg(orderMsg);
                }
                break;
            case MsgID.ADDZIPIDNET:
                {
                    var cmsg = msg as ObjectMessage;
                    var bean = cmsg.value as SubAppBean;
                    CreateInstallSubAppResDownOrder(bean);

                }
                break;
            case 6037:
                {
                    var cmsg = msg as ObjectMessage;
                    var bean = cmsg.value as SubAppBean;
                    // Tags are checked in the order cloud, import, custom; a bean carrying none of
                    // them gets no order.
                    if (bean.tags.hasType((ushort)SubAppOriginType.cloud))
                    {
                        CreateSubAppConfigdataOrder(bean);

                    }
                    else if (bean.tags.hasType((ushort)SubAppOriginType.import))
                    {
                        CreateSubAppConfigdataOrder(bean);

                    }
                    else if (bean.tags.hasType((ushort)SubAppOriginType.custom))
                    {
                        // The SubAppBean overload, which sends the order itself.
                        CreateSubAppConfigLoadOrder(bean);

                    }
                }
                break;
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// One text item at the config path for the app id; the order ends with
    /// CMD_PacketdataUpdateconfig plus whatever the caller adds.
    /// </summary>
    ResLoadOrder CreateSubAppConfigLoadOrder(string appid)
    {
        ResLoadOrder loadServiceOrder = new ResLoadOrder();
        
        ResloadInfo info = new ResloadInfo();
        info.path = Config.packetidToConfigPath(appid);
        info.resname = appid;
        info.type = InfoType.TextInfo;
        info.Tag += "@sceneconfig" ;
        loadServiceOrder.needhandleRes.Add(info);

        loadServiceOrder.CreatorID = appid;
        loadServiceOrder.autoStartTask = true;
        loadServiceOrder.autoAssignTask = true;
        loadServiceOrder.tag += "@sceneconfig" ;
        loadServiceOrder.needsave = false;
        // Same finish id as PacketResCtrl's packet config load; the tag here is @sceneconfig
        // instead of @packetconfig.
        loadServiceOrder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataUpdateconfig);

        return loadServiceOrder;
    }

    ResLoadOrder CreateSubAppXluaBundleLoadOrder(string appid)
    {
        ResLoadOrder loadServiceOrder = new ResLoadOrder();

        string xbundlepath = Config.appidToHotfixFile(appid);
        // If the hotfix file is absent, the order is returned with no items.
        if (File.Exists(xbundlepath))
        {
            XluaLoadInfo xbundleinfo = new XluaLoadInfo();
            xbundleinfo.path = xbundlepath;
            xbundleinfo.resname = "xlua.bundle";
            // dataid is the app id plus "&xlua", e.g. "demo&xlua", which keeps it apart from the
            // "&scene" item of the same app.
            xbundleinfo.dataid = appid + "&xlua";
            xbundleinfo.type = InfoType.ABInfo;
            xbundleinfo.Tag += "@scenehotfix";
            loadServiceOrder.needhandleRes.Add(xbundleinfo);
        }
        loadServiceOrder.CreatorID = appid;
        loadServiceOrder.tag += "@xlua";
        loadServiceOrder.autoStartTask = true;
        loadServiceOrder.autoAssignTask = true;
        loadServiceOrder.needsave = false;
        loadServiceOrder.OrderFinishTargetMsgID.Add(QUAROVEL.MsgIDs.XLUA_HANDLE_ORDER);

        return loadServiceOrder;
    }

    /// <summary>
    /// Loads the app's scene bundle through a WWWLoadTask; no finish ids are set here, so callers
    /// add their own.
    /// </summary>
    public ResLoadOrder CreateSubAppSceneLoadOrder(string appid)
    {
        ResLoadOrder loadServiceOrder = new ResLoadOrder();
        ResloadInfo scenebundleinfo = new ResloadInfo();
        scenebundleinfo.path = Config.appidToSceneFile(appid);
        scenebundleinfo.taskType = TaskType.WWWLoadTask;
        scenebundleinfo.type = InfoType.ABInfo;
        scenebundleinfo.dataid = appid + "&scene";
        scenebundleinfo.resname = appid;
        scenebundleinfo.Tag += "@subapp@scene";

        loadServiceOrder.CreatorID = appid;
        loadServiceOrder.needhandleRes.Add(scenebundleinfo);

        loadServiceOrder.autoStartTask = true;
        loadServiceOrder.autoAssignTask = true;
        loadServiceOrder.needsave = false;

        return loadServiceOrder;
    }

    DownloadOrderBase CreateInstallSubAppResDownOrder(SubAppBean bean)
    {

        Debug.Log("CreateInstallSubAppResDownOrder = " + bean.appid);

        // The bean's appid becomes the packet id here and the creator id of the download below.
        PacketVerInfo info = new PacketVerInfo(bean.appid);

        // Rooturl is set to dlurl for every bean; the branch below sets it again and changes only
        // the task type.
        info.Rooturl = bean.dlurl;
        info.Tag += "@subapp";
        if (!bean.dlurl.Contains("http://")&& !bean.dlurl.Contains("https://"))
        {
            info.Rooturl = bean.dlurl;
            info.taskType = TaskType.WWWDownTask;
        }

        DownloadOrderBase DownOrder = new DownloadOrderBase();
        DownOrder.autoStartTask = true;
        DownOrder.needhandleRes.Add(info);
        DownOrder.CreatorID = bean.appid;
        DownOrder.autoAssignTask = true;
        // Each downloaded item goes to PacketResCtrl as 6020, which sends CMD_PacketdataSsaddinfo
        // and starts the install check.
        DownOrder.updateOrderTargetMsgID.Add(6020); //add to packetctrl pipe
        Debug.Log("addPreprocessOrder = " + info.url);
        var addOrderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, DownOrder);
        SendMsg(addOrderMsg);

        return DownOrder;

    }

    /// <summary>
    /// Fetches four files from the app's server folder, all streamed with cookies enabled; the
    /// result for each item goes to CMD_Cloudappdatahandleresource.
    /// </summary>
    StreamDataOrder CreateSubAppConfigdataOrder(SubAppBean bean){

        Debug.Log("CreateSubAppConfigdataOrder");
        StreamDataOrder order = new StreamDataOrder();

        order.CreatorID = bean.appid;

        SubAppConfigInfo info = new SubAppConfigInfo();
        // The url is dlurl, the config folder for the app id and the file name, joined by "/";
        // e.g. a dlurl "root" gives "root/<folder>/appinfo.txt".
        info.url = bean.dlurl + "/" + Config.packetidToConfig(bean.appid) + "/" + "appinfo.txt";
        info.resname = "appinfo.txt";
        info.dataid = bean.appid;
        // Tags are built as @kind@appid, e.g. "@config@demo" appended to the existing Tag.
        info.Tag = info.Tag + "@" + "config" + "@" + bean.appid;
        info.type = InfoType.TextInfo;
        info.taskType = TaskType.StreamDataTask;
        info.isCookiesEnable = true;

       

        ResloadInfo appiconinfo = new ResloadInfo();
        appiconinfo.url = bean.dlurl + "/" + Config.packetidToConfig(bean.appid) + "/" + "appicon.png";
        appiconinfo.resname = "appicon.png";
        appiconinfo.dataid = bean.appid;
        appiconinfo.Tag = appiconinfo.Tag + "@" + "texture" + "@" + bean.appid;
        appiconinfo.type = InfoType.TextureInfo;
        appiconinfo.taskType = TaskType.StreamDataTask;
        appiconinfo.isCookiesEnable = true;

        SubAppReleaseInfo releaseinfo = new SubAppReleaseInfo();
        releaseinfo.url = bean.dlurl + "/" + Config.packetidToConfig(bean.appid) + "/" + "releaseinfo.txt";
        releaseinfo.dataid = bean.appid;
        releaseinfo.resname = "releaseinfo.txt";
        releaseinfo.Tag = releaseinfo.Tag + "@" + "release" + "@" + bean.appid;
        releaseinfo.type = InfoType.TextInfo;
        releaseinfo.taskType = TaskType.StreamDataTask;
        releaseinfo.isCookiesEnable = true;

        ResloadInfo readmeinfo = new ResloadInfo();
        readmeinfo.url = bean.dlurl + "/" + Config.packetidToConfig(bean.appid) + "/" + "readme.txt";
        readmeinfo.resname = "readme.txt";
        readmeinfo.dataid = bean.appid;
        readmeinfo.Tag = readmeinfo.Tag + "@" + "readme" + "@" + bean.appid;
        readmeinfo.type = InfoType.TextInfo;
        readmeinfo.taskType = TaskType.StreamDataTask;
        readmeinfo.isCookiesEnable = true;

        // Items are queued readme, appinfo, icon, release.
        order.needhandleRes.Add(readmeinfo);
        order.needhandleRes.Add(info);
        order.needhandleRes.Add(appiconinfo);
        order.needhandleRes.Add(releaseinfo);
        

        order.autoStartTask = true;
        order.autoAssignTask = true;
        order.updateOrderTargetMsgID.Add(OpCode.CMD_Cloudappdatahandleresource);

        var addorderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order);
        SendMsg(addorderMsg);

        return order;

    }

    ResLoadOrder CreateSubAppConfigLoadOrder(SubAppBean bean)
    {
        Debug.Log("CreateSubAppConfigdataOrder");
        ResLoadOrder order = new ResLoadOrder();
        // CreatorID is the app id plus "@info", e.g. "demo@info", not the plain app id used by the
        // other sub-app orders.
        order.CreatorID = bean.appid + "@info";
        order.autoStartTask = true;
        order.needsave = false;

        SubAppConfigInfo info = new SubAppConfigInfo();
        // Path.Combine joins dlurl as a local root with the folder and file, which are themselves
        // joined with "/"; all four items load through WWWLoadTask.
        info.path = Path.Combine(bean.dlurl, Config.packetidToConfig(bean.appid) + "/" + "appinfo.txt");
        Debug.Log(info.path);
        info.dataid = bean.appid;
        info.Tag = info.Tag + "@" + "config" + "@" + bean.appid;
        info.type = InfoType.TextInfo;
        info.taskType = TaskType.WWWLoadTask;

        

        SubAppConfigInfo appiconinfo = new SubAppConfigInfo();
        appiconinfo.path = Path.Combine(bean.dlurl, Config.packetidToConfig(bean.appid) + "/" + "appicon.png");
        appiconinfo.dataid = bean.appid;
        appiconinfo.Tag = appiconinfo.Tag + "@" + "texture" + "@" + bean.appid;
        appiconinfo.type = InfoType.TextureInfo;
        // The icon here is a SubAppConfigInfo of type TextureInfo, where the streamed order uses a
        // ResloadInfo.
        appiconinfo.taskType = TaskType.WWWLoadTask;

        SubAppReleaseInfo releaseinfo = new SubAppReleaseInfo();
        releaseinfo.path = Path.Combine(bean.dlurl, Config.packetidToConfig(bean.appid) + "/" + "releaseinfo.txt");
        releaseinfo.dataid = bean.appid;
        releaseinfo.Tag = releaseinfo.Tag + "@" + "release" + "@" + bean.appid;
        releaseinfo.type = InfoType.TextInfo;
        releaseinfo.taskType = TaskType.WWWLoadTask;

        ResloadInfo readmeinfo = new ResloadInfo();
        readmeinfo.path = Path.Combine(bean.dlurl, Config.packetidToConfig(bean.appid) + "/" + "readme.txt");
        readmeinfo.dataid = bean.appid;
        readmeinfo.Tag = readmeinfo.Tag + "@" + "readme" + "@" + bean.appid;
        readmeinfo.type = InfoType.TextInfo;
        readmeinfo.taskType = TaskType.WWWLoadTask;

        // Queued readme, release, appinfo, icon, an order different from the streamed version's.
        order.needhandleRes.Add(readmeinfo);
        order.needhandleRes.Add(releaseinfo);
        order.needhandleRes.Add(info);
        order.needhandleRes.Add(appiconinfo);

        // The result for each item goes to CMD_Cloudappdatahandleresource, as in the streamed
        // version.
        order.updateOrderTargetMsgID.Add(OpCode.CMD_Cloudappdatahandleresource);
        order.autoAssignTask = true;
        order.autoStartTask = true;

        var addorderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order);
        SendMsg(addorderMsg);

        return order;

    }

}
