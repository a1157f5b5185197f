/*
 * Keeps the list of sub-apps by app id along with their display state, persisted through DBHelper.
 * The list starts from the database and is checked against packet configs, whose state tag sets
 * each app's type. App lists from the cloud, the custom id setting or an import are merged in by
 * handleAppinfos, which then broadcasts every app and requests its config. Packet progress
 * messages and the unzipped and 18093 ids move an app's type and save it. Resource results fill in
 * icon, release, config and readme fields, and network or setting messages pause apps tagged 3.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SubAppDataController : DataControllerBase
{
    /// <summary>
    /// App beans keyed by appid. Awake starts it empty, and the local-data request replaces it with
    /// the database copy.
    /// </summary>
    private Dictionary<string, SubAppBean> datas;

    void Awake()
    {
        datas = new Dictionary<string, SubAppBean>();
        msgids = new ushort[] {
            OpCode.CMD_Cloudappdatarequestlocalappdatas,
            MsgID.SUBAPPADDSUBBEAN,
            OpCode.CMD_Cloudappdataremoveapp,
            MsgID.DELADDZIPIDNET,
            OpCode.CMD_Cloudappdataclean,
            OpCode.CMD_Cloudappdataget,
            OpCode.CMD_Cloudappdatarequestapps,
            OpCode.CMD_Cloudappdataregisterimportapps,
            OpCode.CMD_Cloudappdatahandleresource,
            18093,
            OpCode.CMD_PacketdataNormaladdinfo,
            OpCode.CMD_PacketdataNormaladdfile,
            OpCode.CMD_PacketdataAddconfig,
            OpCode.CMD_Cloudappdatastatenetunreachable,
            OpCode.CMD_Cloudappdispose,
            OpCode.CMD_Systemconfigdataswitch,
            9003,
            18078
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case OpCode.CMD_Cloudappdatarequestlocalappdatas:
                // The database dictionary replaces the one Awake created, dropping any beans held
                // so far.
                datas = DBHelper.GetAppsDic();
                List<SubAppBean> needRemove = new List<SubAppBean>();
                // Each app asks PacketDataController for its config by appid; the reply array
                // holds null when the packet is unknown.
                foreach (SubAppBean item in datas.Values)
                {
                    SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig,(object[] configdata)=> {
                        PacketResConfig config = configdata[0] as PacketResConfig;
                        if (config != null)
                        {
                            // The packet's state tag picks the type: 303 loading, 301 Downloading,
                            // 306 Pause, 304 download. Any other value keeps the type read from
                            // the database.
                            switch (config.Tags.GetOneType(TypeID.ResStateType))
                            {
                                case 303:
                                    item.type = (int)SubAppDataType.loading;
                                    break;
                                case 301:
                                    item.type = (int)SubAppDataType.Downloading;
                                    break;
                                case 306:
                                    item.type = (int)SubAppDataType.Pause;
                                    break;
                                case 304:
                                    item.type = (int)SubAppDataType.download;
                                    break;
                                default:
                                    break;
                            }
                            SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdatagetallapps, item));
                        }
                        else
                        {
                            // A removal from datas inside the callback could run while the foreach
                            // over datas.Values is still going, which would invalidate the
                            // enumerator. So the app is collected here and dropped from the
                            // dictionary after the loop; needRemove holds only the apps whose
                            // callback has run by then.
                            needRemove.Add(item);
                            DBHelper.DelApp(item.appid);
                        }
                    },item.appid));
                    Debug.Log("item type === "+item.type);
                }
                for (int i = 0;i< needRemove.Count;i++)
                {
                    datas.Remove(needRemove[i].appid);
                    needRemove[i] = null;
                }
                needRemove.Clear();
                needRemove = null;
                break;
            case OpCode.CMD_Cloudappdatarequestapps:
                DataBase userdata = new DataBase("userbean");
                // The user is read through the shared "userbean" holder that
                // GuestUserDataController and WXUserDataController set.
                UserInfoBean userbean = userdata.Value as UserInfoBean;
                Debug.Log(userbean.type);
                ushort msgid = 0;
                object requestbean = null;

                // The user type picks the source. The guest type reads the custom id setting; free
                // sends CMD_NET_ALL_CONPANY_APP with FREEBUCKET as mid; wx sends the log-in
                // request with APPID and the user's unionid.
                switch (userbean.type)
                {
                    case (int)OathType.guest:
#pragma warning disable CS0618
                        string ids = ExtConfig.customappid;
#pragma warning restore CS0618
                        List<AppInfoBean> appinfosgust = new List<AppInfoBean>();
                        // The custom id setting is a comma-separated list. For "a,b", two apps are
                        // built with Cid "a" and "b", both pointing at the streaming-assets
                        // vercache folder.
                        if (!string.IsNullOrEmpty(ids))
                        {
                            string[] appidstr = ids.Split(',');
                            
                            for (int i = 0; i < appidstr.Length; i++)
                            {
                                AppInfoBean appinfo = new AppInfoBean();
                                appinfo.Cid = appidstr[i];
                                appinfo.Url = Config.PlatformStreamingAssetPath("customsubapp/vercache/");
                                Debug.Log(" appinfo.Url = " + appinfo.Url);
                                appinfosgust.Add(appinfo);
                            }
                        }
                        // The guest list is handled at once as custom origin, and the case returns
                        // without any network request.
                        handleAppinfos(appinfosgust, SubAppOriginType.custom);
                        return true;
                    case (int)OathType.free:
                        msgid = MessageConst.CMD_NET_ALL_CONPANY_APP;
                        requestbean = new RequestBean.FreeAppBean { mid = ExtConfig.FREEBUCKET };
                        break;
                    case (int)OathType.wx:
                        msgid = OpCode.CMD_NetWorkRequestLoginUser;
                        requestbean = new RequestBean.LoginBean { mid = ExtConfig.APPID, union_id = userbean.unionid };
                        break;
                    default:
                        break;
                }
                // The free and wx branches send a request whose reply, a list of AppInfoBean, is
                // merged as cloud origin.
                SendMsg(new NetMessage(msgid, requestbean, (object list) =>
                {
                    List<AppInfoBean> appinfos = list as List<AppInfoBean>;
                    handleAppinfos(appinfos, SubAppOriginType.cloud);
                }));
                break;
            case OpCode.CMD_Cloudappdataregisterimportapps:
                ObjectMessage importmsg = msg as ObjectMessage;
                handleAppinfos(importmsg.value as List<AppInfoBean>, SubAppOriginType.import);
                break;
            case OpCode.CMD_Cloudappdataremoveapp:
            // A stop or restart takes the app off its install (18090): it is back to the cloud
            // type, so its tile and panel leave the download or error state.
            case MsgID.DELADDZIPIDNET:
                // The app stays in datas with the download type, but its database row is deleted.
                string appid = (msg as StringMessage).value;
                if (datas != null && datas.ContainsKey(appid))
                {
                    SubAppBean bean = datas[appid];
                    bean.type = (int)SubAppDataType.download;
                    DBHelper.DelApp(appid);
                    bool needupdate = true;
                    foreach (SubAppBean item in datas.Values)
                    {
                        if (item.type == (int)SubAppDataType.loading)
                        {
                            needupdate = false;
                        }
                    }
                    // The delete-finish action is sent only when no app is left in the loading
                    // type.
                    if (needupdate)
                    {
                        SendMsg(new MessageBase(OpCode.CMD_UITopViewCtrlDeleteFinishAction));
                    }
                }
                else
                {
                    Debug.LogError("Delete SubappInfos has not this id");
                    return true;
                }
                break;
            case OpCode.CMD_Cloudappdataclean:
                // Unlike the other cases, this sends the whole dictionary in one message instead
                // of one bean per message.
                SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdatagetallapps, datas));
                break;
#pragma warning disable CS0618
            case OpCode.CMD_Cloudappdataget:
                EventMessage getmsg = msg as EventMessage;
                string requestkey = getmsg.datas[0] as string;
                // The request's first slot holds the app id. It is overwritten with the bean,
                // taken from memory or else from the database, and the same array is handed back.
                if (datas != null && datas.ContainsKey(requestkey))
                {
                    getmsg.datas[0] = datas[requestkey];
                }
                else
                {
                    getmsg.datas[0] = DBHelper.GetSingleAppByAppID(requestkey);
                }
                getmsg.callback(getmsg.datas);
#pragma warning restore CS0618
                break;
            case OpCode.CMD_Cloudappdataget_Forhandlebegindown:
                if (datas != null && datas.ContainsKey((msg as StringMessage).value))
                {
                    // Sends the single bean, not the dictionary.
                    SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdatagetallapps, datas[(msg as StringMessage).value]));
                }
                else
                {
                    Debug.LogError("The requestData [" + (msg as StringMessage).value + "] has not in SubAppDataController!");
                }
                break;
            case OpCode.CMD_PacketdataNormaladdinfo:
                ObjectMessage stateContinue = msg as ObjectMessage;
                OrderBase baseorder = stateContinue.value as OrderBase;
                // These two cases follow the same packet progress messages that
                // PacketDataController tags: add-info sets Downloading and add-file sets loading,
                // each saved with CreateApp. Unknown CreatorIDs are ignored.
                if (datas.ContainsKey(baseorder.CreatorID))
                {
                    SubAppBean bean = datas[baseorder.CreatorID];
                    bean.type = (int)SubAppDataType.Downloading;
                    DBHelper.CreateApp(datas[baseorder.CreatorID]);
                }
                break;
            case OpCode.CMD_PacketdataNormaladdfile:
                ObjectMessage stateinit = msg as ObjectMessage;
                OrderBase baseorder1 = stateinit.value as OrderBase;
                if (datas.ContainsKey(baseorder1.CreatorID))
                {
                    SubAppBean bean = datas[baseorder1.CreatorID];
                    bean.type = (int)SubAppDataType.loading;
                    DBHelper.CreateApp(datas[baseorder1.CreatorID]);
                }
                break;
            case MsgID.SUBAPPADDSUBBEAN:
                string unzippedkey = (msg as StringMessage).value;
                // The unzipped id and 18093 both take an app id string and move that app to
                // Unzipped and loading respectively, saving it at once.
                if (datas.ContainsKey(unzippedkey))
                {
                    SubAppBean bean = datas[unzippedkey];
                    bean.type = (int)SubAppDataType.Unzipped;
                    DBHelper.CreateApp(bean);
                }
                break;
            case 18093:
                string loadingkey = (msg as StringMessage).value;
                if (datas.ContainsKey(loadingkey))
                {
                    SubAppBean bean = datas[loadingkey];
                    bean.type = (int)SubAppDataType.loading;
                    DBHelper.CreateApp(bean);
                }
                break;
            case OpCode.CMD_Cloudappdatahandleresource:
                ObjectMessage resmessage = msg as ObjectMessage;
                ResloadInfo resinfo = resmessage.value as ResloadInfo;
                // resinfo.dataid names the app. The Tag is tested for texture, release, config and
                // readme in that order, and the first match wins, so a Tag containing both
                // "texture" and "config" counts as a texture.
                if (resinfo != null && datas.ContainsKey(resinfo.dataid))
                {
                    SubAppBean bean = datas[resinfo.dataid];
                    if (resinfo.Tag.Contains("texture"))
                    {
                        bean.iconTexture = resinfo.data as Texture2D;
                        ObjectMessage iconchange = new ObjectMessage(OpCode.Cmd_SubAppResourceChanged, bean);
                        SendMsg(iconchange);
                    }
                    else if (resinfo.Tag.Contains("release"))
                    {
                        // handleText parses the loaded text before the release fields are copied
                        // from it; the config branch does the same.
                        SubAppReleaseInfo resinfos = resinfo as SubAppReleaseInfo;
                        resinfos.handleText();
                        bean.releaseid = resinfos.releaseid;
                        bean.releasedate = resinfos.releasedate;
                        bean.authorname = resinfos.authorname;
                    }
                    else if (resinfo.Tag.Contains("config"))
                    {
                        SubAppConfigInfo configinfo = resinfo as SubAppConfigInfo;
                        configinfo.handleText();
                        bean.name = configinfo.appname;
                        bean.sizeinfo = configinfo.sizeinfo;
                        bean.previewImageUrls = configinfo.previewImageUrls;
                        bean.version = configinfo.Version;
                    }
                    else if (resinfo.Tag.Contains("readme"))
                    {
                        bean.intruduction = resinfo.data as string;
                    }
                    // The update message goes out for any known app, even when no Tag test
                    // matched.
                    SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdataupdate, bean));
                }
                break;
            case OpCode.CMD_Systemconfigdataswitch:
                ObjectMessage objinfo = msg as ObjectMessage;
                PlayerPrefsBean prefsbean = objinfo.value as PlayerPrefsBean;
                if (prefsbean.Key.Equals("OnlyWiFiDown"))
                {
                    // Pausing needs both the OnlyWiFiDown value 1 and a carrier-data network; it
                    // then does the same as PauseInstallOrder.
                    if (prefsbean.IntValue == 1 && Config.getNetState() == (int)NetStatus.ReachableViaCarrierDataNetwork)
                    {
                        foreach (var item in datas.Values)
                        {
                            if (item.tags.hasType(3))
                            {
                                item.type = (int)SubAppDataType.Pause;
                                SendMsg(new StringMessage(OpCode.CMD_Cloudappdatastatepause, item.appid));
                            }
                        }
                    }
                }
                break;
#pragma warning restore CS0618
            case 18078:
                // Reads the current user through a new DataBase holder; with no user yet (the
                // log-in scene) there is nothing to pause.
                DataBase data = new DataBase("userbean");
                UserInfoBean userinfo = data.Value as UserInfoBean;
                if (userinfo != null && userinfo.isonlywifi == 1)
                {
                    PauseInstallOrder();
                }
                break;
            case OpCode.CMD_Cloudappdatastatenetunreachable:
                // Losing the network pauses downloads whatever the only-WiFi setting is.
                PauseInstallOrder();
                break;
            case OpCode.CMD_Cloudappdispose:
                PauseInstallOrder();
                foreach (var item in datas.Values)
                {
                    // Icon textures are dropped from every bean after pausing; the resource case
                    // sets them again when an icon result arrives.
                    item.iconTexture = null;
                }
                break;
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// 处理新数据与本地数据冲突
    /// </summary>
    /// <param name="appinfos">新数据</param>
    /// <param name="type">数据来源</param>
    private void handleAppinfos(List<AppInfoBean> appinfos, SubAppOriginType type)
    {
        Debug.Log("handleAppinfos = " + appinfos.Count);
        for (ushort i = 0; i < appinfos.Count; i++)
        {
            AppInfoBean info = appinfos[i];
            // Entries without a Cid are skipped, and only cloud entries have their URL rewritten
            // by baseURLToNewestURL.
            if (string.IsNullOrEmpty(info.Cid)) continue;
            if (type == SubAppOriginType.cloud) {
                info.Url = Config.baseURLToNewestURL(info.Url);
            }
            // A new id becomes a bean of download type. A known id keeps its type and only gets
            // its name, URL and purchase flag refreshed, plus the origin tag, so one bean may
            // carry several origin tags. isBuy is 1 only when Has is true.
            if (!datas.ContainsKey(info.Cid))
            {
                SubAppBean bean = new SubAppBean();
                bean.type = (int)SubAppDataType.download;
                bean.tags.AddType(new TypeBase((ushort)type));
                bean.appid = info.Cid;
                bean.name = info.Cname;
                bean.dlurl = info.Url;
                bean.isBuy = info.Has == true ? 1 : 0;
                datas[bean.appid] = bean;
            }
            else
            {
                SubAppBean bean = datas[info.Cid];
                bean.name = info.Cname;
                bean.tags.AddType(new TypeBase((ushort)type));
                bean.dlurl = info.Url;
                bean.isBuy = info.Has == true ? 1 : 0;
            }
            Debug.Log(appinfos[i].Cname);
        }
        // An empty list after the merge closes the loading view and stops here.
        if (datas.Count == 0)
        {

            SendMsg(new MessageBase(OpCode.CMD_UITopViewCtrlCloseLoading));
            return;
        }
        // Every bean in datas is broadcast and its config requested, not only the beans from this
        // list.
        foreach (SubAppBean item in datas.Values)
        {
            SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdatagetallapps, item));
            loadSubAppConfig(item);
        }
    }

    /// <summary>
    /// 下载子包的资讯信息
    /// </summary>
    /// <param name="data"></param>
    public void loadSubAppConfig(SubAppBean data)
    {
        SendMsg(new ObjectMessage(6037, data));
    }

    /// <summary>
    /// 暂停下载中的app
    /// </summary>
    void PauseInstallOrder()
    {
        foreach (var item in datas.Values)
        {
            // Only apps tagged with type 3 are paused. The new type is announced but not written
            // to the database.
            if (item.tags.hasType(3))
            {
                item.type = (int)SubAppDataType.Pause;
                SendMsg(new StringMessage(OpCode.CMD_Cloudappdatastatepause, item.appid));
            }
        }
    }
    /// <summary>
    /// 网络异常处理
    /// </summary>
    /// <param name="e"></param>
    public override void HandleError(MessageException e)
    {
        base.HandleError(e);
    }
}
