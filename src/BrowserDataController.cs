/*
 * Boots the application's data. On 18001, init binds the SQLite managers, merges the old database
 * on the first run of this app version and announces local packet init. It then queues a download
 * order that reads JSON configs from StreamingAssets, adding supportConfig only on that first run.
 * When the order finishes it comes back as 18005. Each text is then routed by resname to its
 * parser, an AppDataBean for "browser" is published as "appdata", the log reporter is switched,
 * and 24001 and 27009 are sent. Packet replies are acted on only when their CreatorID equals the
 * bean's Packetid.
 */
using LitJson;
using UnityEngine;
using SimpleSQL;
using System.IO;

/// <summary>
/// initDataDB reads the SimpleSQLManager components on this same object, and the attribute makes
/// sure at least one is there.
/// </summary>
[RequireComponent(typeof(SimpleSQLManager))]
public class BrowserDataController : DataControllerBase
{
    /// <summary>
    /// Replaced at 18005 by a bean whose Packetid is "browser"; the three packet reply cases
    /// compare the CreatorID of their order against that id.
    /// </summary>
    private AppDataBean bean;


    private void Awake()
    {
        msgids = new ushort[]{
            18001,
            18005,
            OpCode.CMD_PacketdataNormaladdinfo,
            OpCode.CMD_PacketdataNormaladdfile,
            OpCode.CMD_PacketdataAddconfig
        };

        bean = new AppDataBean();


        RegisterSelf(this, msgids);
        ConvertInstance();
        Debug.Log("Application.version" + Application.version);
    }



    public void init()
    {
        // The app version prefixes the first-run flag, so version "1.2.0" checks
        // "1.2.0INITFINISH"; a new version reads 0 and repeats the first-run work.
        string prefix = Application.version;
        Debug.Log("init");
        #region Init SQLite

        // The database is bound and merged before local packet init is announced.
        initDataDB();
        SendMsg(new MessageBase(OpCode.CMD_Localpacketinit));
        #endregion
        ResLoadOrder order = new ResLoadOrder();
        string extconfigPath = Path.Combine(Application.streamingAssetsPath, "extconfig.json");
        string httpconfigPath = Path.Combine(Application.streamingAssetsPath, "httpconfig.json");
        string errorstrPath = Path.Combine(Application.streamingAssetsPath, "errorstr.json");
        ResloadInfo extresinfo = new ResloadInfo();
        extresinfo.path = extconfigPath;
        extresinfo.resname = "extconfig";
        extresinfo.type = InfoType.TextInfo;
        ResloadInfo httpresinfo = new ResloadInfo();
        httpresinfo.path = httpconfigPath;
        httpresinfo.resname = "httpconfig";
        httpresinfo.type = InfoType.TextInfo;

        ResloadInfo errorstrresinfo = new ResloadInfo();
        errorstrresinfo.path = errorstrPath;
        errorstrresinfo.resname = "errorstr";
        errorstrresinfo.type = InfoType.TextInfo;
        // supportConfig is read only while this version has not yet been marked finished.
        if (PlayerPrefs.GetInt(prefix + "INITFINISH", 0) == 0)
        {
            string supconfigPath = Path.Combine(Application.streamingAssetsPath, "supportConfig.json");
            ResloadInfo supresinfo = new ResloadInfo();
            supresinfo.path = supconfigPath;
            supresinfo.resname = "supportConfig";
            supresinfo.type = InfoType.TextInfo;
            order.needhandleRes.Add(supresinfo);
        }
        order.needhandleRes.Add(extresinfo);
        order.needhandleRes.Add(httpresinfo);
        order.needhandleRes.Add(errorstrresinfo);
        // Completion is routed back to 18005 on this class; the order is started and assigned
        // automatically and is not saved.
        order.CreatorID = "BrowserApplicationData";
        order.autoStartTask = true;
        order.autoAssignTask = true;
        order.needsave = false;
        order.OrderFinishTargetMsgID.Add(18005);
        SendMsg(new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, order));
    }


    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 18001:

                init();

                break;
            case 18005:
                ObjectMessage initcallmsg = msg as ObjectMessage;
                OrderBase initorder = initcallmsg.value as OrderBase;
                var initcallackneedhandleRes = initorder.needhandleRes;

                // Entries are cast to ResloadInfo and matched by resname; an entry with an unknown
                // name is skipped.
                for (int j = 0; j < initcallackneedhandleRes.Count; j++)
                {
                    var infobase = initcallackneedhandleRes[j];

                    ResloadInfo resinfo = infobase as ResloadInfo;
                    if (resinfo.resname == "supportConfig" && resinfo.type == InfoType.TextInfo)
                    {
                        handleData(resinfo.data as string);
                    }
                    else if (resinfo.resname == "extconfig" && resinfo.type == InfoType.TextInfo)
                    {
                        initExtConfig(resinfo.data as string);

                        bean = new AppDataBean();
                        bean.Packetid = "browser";
                        bean.Url = Config.PlatformStreamingAssetPath("packets/");


                        // The constructed wrapper is not kept here; only the constructor call
                        // itself matters at this point.
                        new DataBase("appdata", bean);
                        //app init
                    }
                    else if (resinfo.resname == "httpconfig" && resinfo.type == InfoType.TextInfo)
                    {
                        initHttpConfig(resinfo.data as string);

                    }
                    else if (resinfo.resname == "errorstr" && resinfo.type == InfoType.TextInfo)
                    {
                        initErrorStrConfig(resinfo.data as string);

                    }
                }


                // Runs after the loop, so open_reporter reflects extconfig.json if it was in the
                // order, and otherwise the compiled default of 0.
                if(ExtConfig.open_reporter==1)
                {
                    SendMsg(new MessageBase(12002));
                }
                else
                {
                    // Turns off all Debug output for the rest of the run, including the logs in
                    // this class.
                    UnityEngine.Debug.unityLogger.logEnabled = false;
                }
                SendMsg(new MessageBase(24001));
                SendMsg(new MessageBase(27009));
                break;
            case OpCode.CMD_PacketdataNormaladdinfo:
                ObjectMessage recallmsg = msg as ObjectMessage;
                OrderBase recallorder = recallmsg.value as OrderBase;
                if (recallorder.CreatorID.Equals(bean.Packetid))
                {
                    Debug.Log("dec");
                }
                break;
            case OpCode.CMD_PacketdataNormaladdfile:
                ObjectMessage lcallmsg = msg as ObjectMessage;
                OrderBase lcallorder = lcallmsg.value as OrderBase;
                if (lcallorder.CreatorID.Equals(bean.Packetid))
                {
                    Debug.Log("local");
                    // Marks this version's first-run work as finished, so later starts skip the
                    // supportConfig read and the database merge, then sends the same start-up
                    // messages as 18005.
                    PlayerPrefs.SetInt(Application.version + "INITFINISH", 1);
                    SendMsg(new MessageBase(24001));
                    SendMsg(new MessageBase(27009));
                }
                break;
            case OpCode.CMD_PacketdataAddconfig:
                ObjectMessage callmsg = msg as ObjectMessage;
                OrderBase order = callmsg.value as OrderBase;
                if (order.CreatorID.Equals(bean.Packetid))
                {
                    Debug.Log("upd");
                }
                break;
            default:
                break;
        }

        return true;
    }



    private void initDataDB()
    {

        SimpleSQLManager[] managers = GetComponents<SimpleSQLManager>();



        // init calls this before the config order is queued, so extconfig.json has not yet been
        // parsed by this class when sqlversion is read.
        string sqlversion = ExtConfig.sqlversion;
        string appversion = Application.version;

        for (int i = 0; i < managers.Length; i++)
        {

            // The manager whose workingName equals sqlversion becomes the main one and every other
            // manager becomes the old one; if there are several, the last one in the array wins.
            if (!managers[i].workingName.Equals(sqlversion))
            {
                DBHelper.olddbManager = managers[i];
            }
            else
            {
                DBHelper.dbManager = managers[i];
            }
        }

        //初始化合成新数据库文件
        if(PlayerPrefs.GetInt(appversion + "INITFINISH", 0) == 0)
        {
            // The merge happens only on a version's first run, and that flag is set later, in the
            // addfile case.
            DBHelper.mergeDB();
        }
        // The old manager is closed on every start, so a component that does not match sqlversion
        // has to exist.
        DBHelper.olddbManager.Close();
    }




    #region initConfig

    private void initExtConfig(string jsonstring)
    {

        JsonHelper.loadExtConfigJSON(jsonstring);

        // The update check spans are copied into PlayerPrefs under fixed keys after the JSON has
        // been loaded.
        PlayerPrefs.SetFloat("APP_CHECK_UPDATE_SPAN", ExtConfig.APP_CHECK_UPDATE_SPAN);
        PlayerPrefs.SetFloat("SUBAPP_CHECK_UPDATE_SPAN", ExtConfig.SUBAPP_CHECK_UPDATE_SPAN);
    }

    private void initHttpConfig(string jsonstring)
    {
        JsonHelper.loadHttpConfigJSON(jsonstring);
    }

    private void initErrorStrConfig(string jsonstring)
    {
        JsonHelper.loadErrorStrConfigJSON(jsonstring);
    }
    #endregion
    #region initBundle

    private void handleData(string jsonstring)
    {

        JsonData jobject = JsonMapper.ToObject(jsonstring);
        Debug.Log("jsonstring = " + jsonstring);


        // The lookup key is fixed to "android" whatever the running platform is.
        string platform = "android";

        // Expects jobject["android"] to have "bundle", "ver" and "build" entries; if one is
        // missing, the indexer throws.
        PlayerPrefs.SetString("bundleid", (string)jobject[platform]["bundle"]);
        string  VERSION = PlayerPrefs.GetString("version", "1.0.0");
        // Drops the finished flag of the previously stored version: with "1.0.0" stored,
        // "1.0.0INITFINISH" is removed before the new "ver" is written.
        if (PlayerPrefs.HasKey(VERSION + "INITFINISH"))
        {
            PlayerPrefs.DeleteKey(VERSION + "INITFINISH");
        }
        
        PlayerPrefs.SetString("version", (string)jobject[platform]["ver"]);
        // ToString followed by int.Parse accepts "build" whether the JSON holds it as a number or
        // as a numeric string.
        PlayerPrefs.SetInt("buildVersionCode", int.Parse((jobject[platform]["build"]).ToString()));


    }
    #endregion

}
