/*
 * Keeps a local version record of packets and turns lists of packet resources into chained orders,
 * which are handed on with CMD_DowmloadControllerRegisterOrder. 6019 starts the local cache scan,
 * and its callback feeds HandleVerinfo. STREAMDOWNLOAD_VERCONFIG and 6020 each pass a
 * PacketVerInfo to a new RemoteVersion, whose callbacks build the same kind of chain. A chain is
 * download, then decompress when any item is compressed, then a config load; the download and
 * decompress orders report each finished item back as 6023. That reply updates the item's state
 * and saves its group in verLocal, the one version record shared by all these paths.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//版本控制
public class PacketResCtrl : ResourceController
{
    /// <summary>
    /// Created once in Awake and passed to every RemoteVersion, so update checks and installs
    /// compare against the same record that 6023 and the cache-delete message change.
    /// </summary>
    public LocalVersion verLocal { get; private set; }

    void Awake()
    {
        msgids = new ushort[] {
            6019,
            QUAROVEL.MsgIDs.STREAMDOWNLOAD_VERCONFIG,
            6023,
            MessageConst.MSG_UI_DEL_CACHE_SUBAPP,
            6020
        };

        RegisterSelf(this, msgids);

        ConvertInstance();

        verLocal = new LocalVersion();
    }

    public override bool HandleMessage(MessageBase msg)
    {

        switch (msg.msgID)
        {
            
            case 6019:
                {
                    var cmsg = msg as ObjectMessage;
                    var configinfo = cmsg.value as PacketResConfig;
                    // PacketResInitFinish receives the resulting PacketVerInfo for this packet id
                    // and url.
                    verLocal.BeginInitVerCache(PacketResInitFinish, configinfo.packetid,configinfo.url);
                    
                }
                break;
            case QUAROVEL.MsgIDs.STREAMDOWNLOAD_VERCONFIG:
                {
                    var cmsg = msg as ObjectMessage;
                    var info = cmsg.value as PacketVerInfo;
                    PacketResCheckUpdate(info);
                }
                break;
            case 6020:
                {
                    var cmsg = msg as ObjectMessage;
                    InitInstallPacketRes(cmsg.value as PacketVerInfo);

                }
                break;
            case 6023:
                {
                    var resObj = msg as ObjectMessage;
                    var task = resObj.value as InfoBase;

                    switch (task.type)
                    {
                        case InfoType.PacketInfo:
                            {
                                var packetinfo = resObj.value as PacketResInfo;

                                var compressType = packetinfo.compressType;

                                // A downloaded item that is not compressed can be used as is; a
                                // compressed one waits for the decompress order, which reports
                                // back through this same id as a ZipInfo.
                                if (compressType == ZipType.Zip_None)
                                {
                                    packetinfo.state = ResState.ResState_UseDownloaded;
                                }
                                else
                                {
                                    packetinfo.state = ResState.ResState_NeedDecompress;
                                }
                                verLocal.SaveGroup(packetinfo.dataid);
                            }
                            break;
                        case InfoType.ZipInfo:
                            {
                                var zipinfo = resObj.value as Zipinfo;
                                // decompressinfo links back to the PacketResInfo set in
                                // CreateDecompressOrder, so the original item is the one marked
                                // usable and saved.
                                var info = zipinfo.decompressinfo as PacketResInfo;
                                info.state = ResState.ResState_UseDownloaded;

                                verLocal.SaveGroup(info.dataid);

                            }
                            break;
                    }
                }
                break;
            case MessageConst.MSG_UI_DEL_CACHE_SUBAPP:
                //删除缓存
                {
                    var cmsg = msg as StringMessage;
                    // The folders are named by the platform packet id, while the version cache
                    // group is removed by the raw id carried in the message.
                    var packetid = Config.PlatformPacketid(cmsg.value);
                    if (Directory.Exists(Config.CACHE_PATH + packetid))
                    {
                        Directory.Delete(Config.CACHE_PATH + packetid, true);
                    }
                    if (Directory.Exists(Config.TEMP_PATH + packetid))
                    {
                        Directory.Delete(Config.TEMP_PATH + packetid, true);
                    }

                    verLocal.removeGroupVerCache(cmsg.value);
                }
                break;
            case 6024:
                {
                    var cmsg = msg as StringMessage;
                    verLocal.packetVerInfos.Remove(cmsg.value);

                }
                break;

            default:
                break;

        }

        return true;
    }

    void InitInstallPacketRes(PacketVerInfo info)
    {
        var remvote = new RemoteVersion();
        // CMD_PacketdataSsaddinfo goes out with the same PacketVerInfo before the install check
        // starts.
        SendMsg(new ObjectMessage(OpCode.CMD_PacketdataSsaddinfo, info));
        remvote.InitInstallInfo(info, verLocal, InitInstallPacketResFinish);
    }

    void PacketResCheckUpdate(PacketVerInfo info)
    {
        var remvote = new RemoteVersion();
        remvote.BeginCheckUpdate(info, verLocal, PacketCheckUpdateFinish);
    }

    void PacketResInitFinish(PacketVerInfo verinfo)
    {
        HandleVerinfo(verinfo);
    }

    void HandleVerinfo(PacketVerInfo verinfo)
    {

        PacketResDownloadOrder DownOrder;
        OrderBase startOrder = null;

        var needDownResinfos = verinfo.getNeedDownResinfos();

        var pendings = verinfo.getPendingDecompressResinfos();

        var needUpdateinfos = verinfo.getNeedUpdateResinfos();
        // New and changed items are merged into one download list; AddRange extends the list
        // returned by getNeedDownResinfos.
        needDownResinfos.AddRange(needUpdateinfos);

         string packetid = verinfo.packetid;

        // Downloads take priority: if any item must be fetched, pending decompressions are not
        // started here. Only with nothing to fetch do the pending items get a decompress order,
        // and with neither the method returns.
        if (needDownResinfos.Count > 0)
        {
            DownOrder = CreateResDownOrder(needDownResinfos);

            DecompressOrder decompressOrder = CreateDecompressOrder(DownOrder.CreatorID, needDownResinfos);
            // Overrides the autoStartTask = true set by CreateResDownOrder.
            DownOrder.autoStartTask = false;
            DownOrder.autoAssignTask = true;

            if (decompressOrder != null)
            {
                // When a decompress order exists it already has the config load chained behind it,
                // so the download only adds the normal-info notice; otherwise the config load
                // follows the download directly.
                DownOrder.next = decompressOrder;
                DownOrder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataNormaladdinfo);
            }
            else
            {
                var loadOrder = CreatePacketConfigLoadOrder(DownOrder.CreatorID);
                loadOrder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataNormaladdfile);
                DownOrder.next = loadOrder;

            }
            startOrder = DownOrder;

        }
        else if (pendings.Count > 0)
        {
            DecompressOrder decompressOrder = CreateDecompressOrder(packetid, pendings);
            startOrder = decompressOrder;
        }
        else
        {
            return;
        }

        // Still needed: if every pending item is Zip_None, CreateDecompressOrder returns null and
        // nothing is registered.
        if (startOrder != null)
        {
            var addOrderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, startOrder);
            SendMsg(addOrderMsg);

        }
    }

    void PacketCheckUpdateFinish(List<PacketResInfo> resinfos)
    {

        // A null or empty result means there is nothing to update.
        if (resinfos == null || resinfos.Count <= 0)
        {
            Debug.Log("resinfos count is 0");
            return;
        }

        var DownOrder = CreateResDownOrder(resinfos);
        DownOrder.autoAssignTask = true;
        DownOrder.autoStartTask = false;

        DecompressOrder decompressOrder = CreateDecompressOrder(DownOrder.CreatorID, resinfos);
        if (decompressOrder != null)
        {
            DownOrder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataNormaladdinfo);
            DownOrder.next = decompressOrder;
        }
        else
        {
            var loadOrder = CreatePacketConfigLoadOrder(DownOrder.CreatorID);
            loadOrder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataNormaladdfile);
            DownOrder.next = loadOrder;

        }

        ObjectMessage addOrderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, DownOrder);
        // CMD_PacketdataAddconfig is sent with the download order before that order is registered.
        SendMsg(new ObjectMessage(OpCode.CMD_PacketdataAddconfig, DownOrder));
        SendMsg(addOrderMsg);
    }

    void InitInstallPacketResFinish(List<PacketResInfo> resinfos)
    {
        // Unlike PacketCheckUpdateFinish, autoStartTask stays true as set by CreateResDownOrder.
        var DownOrder = CreateResDownOrder(resinfos);
        DownOrder.autoAssignTask = true;
        var decompressOrder = CreateDecompressOrder(DownOrder.CreatorID, resinfos);
        if (decompressOrder != null)
        {
            DownOrder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataNormaladdinfo);
            DownOrder.next = decompressOrder;
        }
        else
        {
            var loadorder = CreatePacketConfigLoadOrder(DownOrder.CreatorID);
            loadorder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataNormaladdfile);
            DownOrder.next = loadorder;
        }



        var addOrderMsg = new ObjectMessage(OpCode.CMD_DowmloadControllerRegisterOrder, DownOrder);
        SendMsg(addOrderMsg);

    }

    /// <summary>
    /// Builds one download order for all items, which must belong to one packet and number at least
    /// one, since the creator id is read from resinfos[0].
    /// </summary>
    PacketResDownloadOrder CreateResDownOrder(List<PacketResInfo> resinfos)
    {
        if (resinfos != null && resinfos.Count <= 0)
        {
            Debug.Log("resinfos count is 0");
            
        }
        PacketResDownloadOrder DownOrder = new PacketResDownloadOrder();
        DownOrder.needsave = true;
        DownOrder.autoStartTask = true;

        for (ushort i = 0; i < resinfos.Count; i++)
        {
            var info = resinfos[i];
            if (!info.url.Contains("http://") && !info.url.Contains("https://"))
            {
                info.taskType = TaskType.WWWDownTask;
            }
            DownOrder.needhandleRes.Add(info);
        }

        string packetid = resinfos[0].dataid;
        Debug.Log("res install" + packetid);
        DownOrder.CreatorID = packetid;
        // Every finished item is reported back to this controller as 6023.
        DownOrder.updateOrderTargetMsgID.Add(6023);

        return DownOrder;

    }

    /// <summary>
    /// Makes one Zipinfo per compressed item, extracting its tmppath into CACHE_PATH, and chains a
    /// config load after the decompress order. Returns null when no item is compressed; for
    /// example, three Zip_None items give null, and the caller then chains the config load itself.
    /// </summary>
    DecompressOrder CreateDecompressOrder(string creatorid, List<PacketResInfo> resinfos)
    {
        DecompressOrder decompressServiceOrder = new DecompressOrder();
        decompressServiceOrder.CreatorID = creatorid;
        for (ushort i = 0; i < resinfos.Count; i++)
        {

            var info = resinfos[i];
            var compresstype = info.compressType;
            if (compresstype == ZipType.Zip_None)
            {
                continue;
            }
            else
            {
                var zipinfo = new Zipinfo(info.compressType, info.tmppath, Config.CACHE_PATH);
                zipinfo.Tag += info.Tag;
                zipinfo.decompressinfo = info;
                decompressServiceOrder.needhandleRes.Add(zipinfo);

            }

        }

        // Each unzipped item comes back as 6023 with its Zipinfo.
        decompressServiceOrder.updateOrderTargetMsgID.Add(6023);

        if (decompressServiceOrder.needhandleRes.Count > 0)
        {
            var loadorder = CreatePacketConfigLoadOrder(decompressServiceOrder.CreatorID);
            loadorder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataNormaladdfile);
            decompressServiceOrder.next = loadorder;
            return decompressServiceOrder;
        }
        else
            return null;
    }
    /// <summary>
    /// Loads the packet's config text from the path Config gives for the packet id. The order
    /// always ends with CMD_PacketdataUpdateconfig, and callers add CMD_PacketdataNormaladdfile.
    /// </summary>
    ResLoadOrder CreatePacketConfigLoadOrder(string packetid)
    {

        ResLoadOrder loadServiceOrder = new ResLoadOrder();

        ResloadInfo info = new ResloadInfo();
        info.path = Config.packetidToConfigPath(packetid);
        info.resname = packetid;
        info.type = InfoType.TextInfo;
        info.Tag += "@packetconfig";
        loadServiceOrder.needhandleRes.Add(info);
        loadServiceOrder.CreatorID = packetid;
        loadServiceOrder.autoStartTask = true;
        loadServiceOrder.autoAssignTask = true;
        loadServiceOrder.tag += "@packetconfig";
        loadServiceOrder.needsave = false;
        loadServiceOrder.OrderFinishTargetMsgID.Add(OpCode.CMD_PacketdataUpdateconfig);

        return loadServiceOrder;
    }
}
