/*
 * Keeps the local version lists of packets in memory, keyed by packet id, and moves them between
 * disk and memory. BeginInitVerCache loads a packet's list from its saved file on first use and
 * hands it to a callback. SaveGroup writes one entry back through PacketVerInfo.SaveLocal,
 * removeGroupVerCache drops both the file and the entry, and updateGroupVerCache merges a newly
 * read list into the loaded one. GetResInfoList filters a loaded packet's files by path.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class LocalVersion
{
    public int ver { get; set; }
    /// <summary>
    /// Shared with RemoteVersion, which replaces or edits entries here before calling SaveGroup.
    /// </summary>
    public Dictionary<string, PacketVerInfo> packetVerInfos = new Dictionary<string, PacketVerInfo>();

    public void BeginInitVerCache(Action<PacketVerInfo> onInit, string packetid, string urlbase)
    {
        // A packet already in memory is handed over at once without reading disk again, so changes
        // made on disk after the first load are not seen here.
        if (this.packetVerInfos.ContainsKey(packetid))
        {
            onInit(this.packetVerInfos[packetid]);
            return;
        }
        string datapath = Config.CACHE_PATH;
        if (!Directory.Exists(datapath))
        {
            Directory.CreateDirectory(datapath);
        }
        // If the file is missing or the read fails no entry is stored, and there is nothing to hand on.
        ReadLocalVer(packetid, urlbase);
        if (this.packetVerInfos.ContainsKey(packetid))
            onInit(this.packetVerInfos[packetid]);
    }

    /// <summary>
    /// Saves each listed packet id in order; SaveGroup logs and skips ids that have no loaded
    /// entry.
    /// </summary>
    public void Save(IEnumerable<string> groups)
    {
        foreach (string root in groups)
        {
            SaveGroup(root);
        }
    }

    public void SaveGroup(string packetid)
    {

        string datapath = Config.CACHE_PATH;
        if (!Directory.Exists(datapath))
        {
            Directory.CreateDirectory(datapath);
        }
        if (!packetVerInfos.ContainsKey(packetid))
        {
            Debug.Log("no have key = " + packetid);
            return;
        }
        packetVerInfos[packetid].SaveLocal();
    }

    /// <summary>
    /// 删除更新包的版本文件
    /// </summary>
    /// <param name="packetid"></param>
    public void removeGroupVerCache(string packetid)
    {
        // Deletes the saved list file (also when it was not read in this run) and drops the
        // in-memory entry.
        if (File.Exists(Config.packetidToVerInfoPath(packetid)))
            File.Delete(Config.packetidToVerInfoPath(packetid));
        packetVerInfos.Remove(packetid);
    }

    private void ReadLocalVer(string packetid, string urlbase)
    {
        // Rooturl is set before reading so the list's own download URL is built from urlbase; the
        // entry is stored only if the read succeeds.
        PacketVerInfo lLocalInfo = new PacketVerInfo(packetid);
        lLocalInfo.Rooturl = urlbase;
        if (File.Exists(lLocalInfo.savepath) && lLocalInfo.ReadLocal(lLocalInfo.savepath))
        {
            packetVerInfos[packetid] = lLocalInfo;
            Debug.Log("(ver)覆盖packet:" + packetid);
        }
        else
        {
            Debug.Log("packet读取失败:" + packetid);
        }
    }
    /// <summary>
    /// 重新读取整个pid，前提是包已经完全下载好
    /// </summary>
    /// <param name="packetid"></param>
    public void updateGroupVerCache(string packetid)
    {
        // Precondition: an entry for packetid must already be loaded, because the merge below
        // indexes packetVerInfos directly.
        string tmppath = Config.packetidToListInfoPath(packetid);
        PacketVerInfo lLocalInfo = new PacketVerInfo(packetid);
        if (lLocalInfo.ReadLocal(tmppath))
        {
            // Files new in the list are added; those already listed keep their entries.
            packetVerInfos[packetid].listfiles = packetVerInfos[packetid].listfiles.UnionBy(lLocalInfo.listfiles, item => item.Key).ToDictionary(item => item.Key, item => item.Value);

            SaveGroup(packetid);
            Debug.Log("(ver)更新packetid:" + packetid);
        }
    }
    public List<PacketResInfo> GetResInfoList(string path)
    {
        // The first path segment selects the packet, and the remaining segments must match the
        // start of each file's PathList. For example, segments [id, "ui", "icons"] keep the files
        // whose PathList begins with "ui", "icons", and a path holding only the id keeps every
        // file.
        string[] pathlist = ResInfo.GetPathList(path);
        if (!packetVerInfos.ContainsKey(pathlist[0]))
        {
            Debug.Log("path err" + path);
        }
        Dictionary<string, PacketResInfo> dic = packetVerInfos[pathlist[0]].listfiles;
        List<PacketResInfo> list = new List<PacketResInfo>();
        foreach (PacketResInfo item in dic.Values)
        {
            bool isMatch = true;
            if (pathlist.Length > 1)
            {
                for (int i = 1; i < pathlist.Length; i++)
                {
                    if (item.PathList[i - 1] != pathlist[i])
                    {
                        isMatch = false;
                        break;
                    }
                }
            }
            if (isMatch)
            {
                list.Add(item);
            }
        }
        return list;
    }
}
