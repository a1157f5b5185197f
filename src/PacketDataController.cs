/*
 * Keeps packet configs by packet id, loaded from the database by the local init message and
 * updated by later messages; each change is written back with InsertOrReplacePacketConfigInfo. On
 * init, every config is announced to the indexer; configs tagged 303 or NET_UPDATE are also sent
 * on under 6019, and 303 ones go onto the update list. Download order progress messages add state
 * tags to the config named by the order's CreatorID, and a clean tags, announces and deletes it.
 * Other controllers ask for a config by id and get it back through a callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class PacketDataController : DataControllerBase
{
    
    /// <summary>
    /// Null until the local init message runs. Every other case reads it, so init has to come
    /// first.
    /// </summary>
    private Dictionary<string,PacketResConfig>configs;

    void Awake()
    {
        msgids = new ushort[] {
                OpCode.CMD_Localpacketinit,
                OpCode.CMD_PacketdataSsaddinfo,
                OpCode.CMD_PacketdataNormaladdinfo,
                OpCode.CMD_PacketdataNormaladdfile,
            OpCode.CMD_PacketdataAddconfig,
            OpCode.CMD_PacketdataUpdateconfig,
            OpCode.CMD_PacketdataClean,
            OpCode.CMD_Packetdatagetpacketconfig
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
        Debug.Log("Application.version"+Application.version);
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case OpCode.CMD_Localpacketinit:
                configs = DBHelper.GetPacketsDic();
                List<PacketResConfig> list = new List<PacketResConfig>(configs.Values);
                foreach (var config in list)
                {
                    SendMsg(new ObjectMessage(OpCode.CMD_DatasIndexerpackageaddinfo, config));
                    // An installed packet (303, or 302: an update found) has a saved version list:
                    // reading it gives the update check its version and rebuilds an update's order.
                    if (config.Tags.hasType(303) || config.Tags.hasType(ResConfigTag.NET_UPDATE))
                    {
                        SendMsg(new ObjectMessage(6019, config));
                    }
                    if (config.Tags.hasType(303))
                    {
                        ObjectMessage handlemsg = new ObjectMessage(QUAROVEL.MsgIDs.ADD_SUBAPP_TO_UPDATELIST, config);
                        SendMsg(handlemsg);
                    }
                }
                list.Clear();
                break;
            case OpCode.CMD_Packetdatagetpacketconfig:
                EventMessage emsg = msg as EventMessage;
                string packetid = emsg.datas[0] as string;
                // The reply is always a one-element array. Its element is null when the id is
                // empty or unknown, which SubAppDataController's local-data request treats as a
                // removed app.
                if (!string.IsNullOrEmpty(packetid)&&configs.ContainsKey(packetid))
                {
                    emsg.callback(new object[] { configs[packetid] });
                }
                else
                {
                    emsg.callback(new object[1]);
                    Debug.Log("packet configs not have this "+packetid);
                }
                break;
            case OpCode.CMD_PacketdataSsaddinfo:
                //根据 service 返回的数据实例化对象
                ObjectMessage pvermsg = msg as ObjectMessage;
                PacketVerInfo info = pvermsg.value as PacketVerInfo;
                PacketResConfig newconfig = new PacketResConfig();
                newconfig.packetid = info.packetid;
                // The indexer replaces any config already stored for this packet id with the new
                // one, which starts with only the NET_DOWNLOAD tag.
                configs[info.packetid] = newconfig;
                newconfig.url = info.Rooturl;
                newconfig.Tags.AddType(new TypeBase(ResConfigTag.NET_DOWNLOAD));
                DBHelper.InsertOrReplacePacketConfigInfo(newconfig);
                break;
            case OpCode.CMD_PacketdataNormaladdinfo:
                ObjectMessage stateContinue = msg as ObjectMessage;
                OrderBase baseorder = stateContinue.value as OrderBase;
                // Orders whose CreatorID has no config are ignored; the same key rule holds for
                // the two cases below. SubAppDataController handles the same message for the app
                // bean.
                if (configs.ContainsKey(baseorder.CreatorID))
                {
                    configs[baseorder.CreatorID].Tags.AddType(new TypeBase(ResConfigTag.ZIP));
                    DBHelper.InsertOrReplacePacketConfigInfo(configs[baseorder.CreatorID]);
                }
                break;
            case OpCode.CMD_PacketdataNormaladdfile:
                ObjectMessage  stateloading = msg as ObjectMessage;
                OrderBase baseorder1 = stateloading.value as OrderBase;
                if (configs.ContainsKey(baseorder1.CreatorID))
                {
                    // Tag 303 is the value the init case and SubAppDataController's local-data
                    // request read back; the latter maps it to the loading type.
                    configs[baseorder1.CreatorID].Tags.AddType(new TypeBase(303));
                    DBHelper.InsertOrReplacePacketConfigInfo(configs[baseorder1.CreatorID]);
                }
                break;
            case OpCode.CMD_PacketdataAddconfig:
                ObjectMessage stateinit= msg as ObjectMessage;
                OrderBase baseorder2 = stateinit.value as OrderBase;
                if (configs.ContainsKey(baseorder2.CreatorID))
                {
                    configs[baseorder2.CreatorID].Tags.AddType(new TypeBase(ResConfigTag.NET_UPDATE));
                    DBHelper.InsertOrReplacePacketConfigInfo(configs[baseorder2.CreatorID]);
                }
                break;
            case OpCode.CMD_PacketdataUpdateconfig:
                ObjectMessage datamsg = msg as ObjectMessage;
                OrderBase ob = datamsg.value as OrderBase;
                // Each loaded resource is taken as the text of a version list and read into the
                // existing config for ob.CreatorID. The indexer throws KeyNotFoundException if
                // that creator has no config.
                List<InfoBase> needhandlres = ob.needhandleRes;
                for (int i=0;i<needhandlres.Count;i++)
                {
                    ResloadInfo textinfo = needhandlres[i] as ResloadInfo;
                    PacketResConfig readconfig= JsonHelper.ReadPacketResConfig(textinfo.data as string, configs[ob.CreatorID]);
                    DBHelper.InsertOrReplacePacketConfigInfo(readconfig);
                    ObjectMessage  handlemsg = new ObjectMessage(QUAROVEL.MsgIDs.ADD_SUBAPP_TO_UPDATELIST, readconfig);
                    SendMsg(handlemsg);
                }
                break;
            case OpCode.CMD_PacketdataClean:
                StringMessage cleanmsg = msg as StringMessage;
                if (configs.ContainsKey(cleanmsg.value))
                {
                    configs[cleanmsg.value].Tags.AddType(new TypeBase(304));
                    // The state change is broadcast with the 304-tagged config before the config
                    // leaves the dictionary and the database. SubAppDataController maps 304 to the
                    // download type.
                    SendMsg(new ObjectMessage(OpCode.CMD_PacketconfigChanggestate, configs[cleanmsg.value]));
                    configs.Remove(cleanmsg.value);
                    DBHelper.DelPacketConfig(cleanmsg.value);
                }
                break;
            default:
                break;
        }
        return true;
    }

}
