/*
 * Compares a packet's remote file list with the local one held by LocalVersion and decides which
 * files to fetch. RemotePacketInfo parses the remote list text into a version, a file count and
 * per-file lengths. InitInstallInfo builds a fresh local list from a remote one, with every file
 * marked for remote download. BeginCheckUpdate hands off to MergeVersion when the remote version
 * is higher, and MergeVersion marks the remote files for update. Both paths save through
 * LocalVersion.SaveGroup and then pass the affected files to the callback.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;


public class RemoteVersion
{
    /// <summary>
    /// Parsed form of a remote list; the caller fills in urlbase and savepath, and Read does not
    /// set them.
    /// </summary>
    public class RemotePacketInfo
    {
        public class FileInfo
        {
            public string name;
            public int length;
            public FileInfo(string name, int len)
            {
                this.name = name;
                this.length = len;
            }
        }
        public string urlbase;
        public int ver;
        public int filecount;
        public string hash;
        public string packetid;
        public string tag;
        public Dictionary<string, FileInfo> files = new Dictionary<string, FileInfo>();
        public string savepath;

        public RemotePacketInfo(string packetid)
        {
            this.packetid = packetid;
        }
        public void Read(string txt)
        {

            Debug.Log(txt);
            string[] txtarry = txt.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in txtarry)
            {
                // The header must start the line here, while PacketVerInfo.Read accepts "Ver:"
                // anywhere in it.
                if (line.IndexOf("Ver:") == 0)
                {
                    string[] header = line.Split(new string[] { "Ver:", "|FileCount:" }, StringSplitOptions.RemoveEmptyEntries);
                    this.filecount = int.Parse(header[1]);
                    this.ver = int.Parse(header[0]);
                }
                else
                {
                    string[] fields = line.Split('|');
                    if (!IsContainedPath(fields[0]))
                    {
                        Debug.Log("(ver)skip file:" + fields[0]);
                        continue;
                    }
                    // The size field may carry a prefix before '@', so "abc@1024" and "1024" both
                    // give 1024.
                    string[] infotemp = fields[1].Split('@');
                    int len = 0;
                    if (infotemp.Length > 1)
                    {
                        len = int.Parse(infotemp[1]);
                    }
                    else
                    {
                        len = int.Parse(fields[1]);
                    }
                    // A repeated path keeps the last line's length; files is not cleared, so a
                    // second Read adds to the first.
                    files[fields[0]] = new FileInfo(fields[0], len);
                }
            }
        }

        private static bool IsContainedPath(string name)
        {
            if (Path.IsPathRooted(name))
            {
                return false;
            }
            foreach (string part in name.Split('/', '\\'))
            {
                if (part == "..")
                {
                    return false;
                }
            }
            return true;
        }
    }

    public int ver { get; private set; }
    public string remoteurl { get; private set; }
    /// <summary>
    /// Remote lists kept by packet id; BeginCheckUpdate stores them and MergeVersion reads them
    /// back.
    /// </summary>
    public Dictionary<string, RemotePacketInfo> packetiInfos = new Dictionary<string, RemotePacketInfo>();

    /// <summary>
    /// BeginCheckUpdate sets this to true when a check starts.
    /// </summary>
    public bool isworking { get; set; }

    public void InitInstallInfo(PacketVerInfo info, LocalVersion verLocal, Action<List<PacketResInfo>> onfinish)
    {
        string packetid = info.packetid;
        RemotePacketInfo lRemteInfo = new RemotePacketInfo(packetid);
        lRemteInfo.urlbase = info.resUriBase;
        lRemteInfo.savepath = info.resSavePathBase;
        // The remote list text comes from info.LoadAsString(), while BeginCheckUpdate reads
        // info.verText.
        lRemteInfo.Read(info.LoadAsString());
        lRemteInfo.tag = info.Tag;
        this.packetiInfos[packetid] = lRemteInfo;
        // Any local list already held for the packet is replaced by an empty one, so every remote
        // file is added as new.
        verLocal.packetVerInfos[packetid] = new PacketVerInfo(packetid);
        List<PacketResInfo> list = new List<PacketResInfo>();
        PacketVerInfo llocalInfo = verLocal.packetVerInfos[packetid];
        llocalInfo.groupfilecount = lRemteInfo.filecount;
        llocalInfo.listverid = lRemteInfo.ver;
        llocalInfo.Tag = lRemteInfo.tag;
        Dictionary<string, RemotePacketInfo.FileInfo> dic = lRemteInfo.files;
        foreach (KeyValuePair<string, RemotePacketInfo.FileInfo> item in dic)
        {
            PacketResInfo lpacketFileInfo = new PacketResInfo(packetid, item.Key, item.Value.length);
            // Each file starts as UseRemote; compressed files are saved under the packet's temp
            // path and the others under the remote info's save path.
            lpacketFileInfo.state = ResState.ResState_UseRemote;
            lpacketFileInfo.url = new Uri(new Uri(lRemteInfo.urlbase + "/"), item.Key).AbsoluteUri;
            if (lpacketFileInfo.compressType != CompressType.none)
            {
                lpacketFileInfo.savepath = Path.Combine(Config.packetidToTempPath(lRemteInfo.packetid), lpacketFileInfo.path);
            }
            else
            {
                lpacketFileInfo.savepath = Path.Combine(lRemteInfo.savepath, lpacketFileInfo.path);
            }
            // Add cannot meet a duplicate, because the keys come from the remote dictionary and
            // the local list was just emptied.
            llocalInfo.listfiles.Add(item.Key, lpacketFileInfo);
            list.Add(lpacketFileInfo);
        }
        // The list is saved before the callback, so it is already on disk when onfinish runs.
        verLocal.SaveGroup(packetid);
        onfinish(list);
    }
    public void BeginCheckUpdate(PacketVerInfo info, LocalVersion verLocal, Action<List<PacketResInfo>> onfinish)
    {
        isworking = true;
        string packetid = info.packetid;
        RemotePacketInfo lRemteInfo = new RemotePacketInfo(packetid);
        lRemteInfo.urlbase = info.resUriBase;
        lRemteInfo.Read(info.verText);
        // With no local list the method logs and returns without calling onfinish.
        if (!verLocal.packetVerInfos.ContainsKey(packetid))
        {
            Debug.Log("(ver)packet 本地不存在 检查更新错误");
            return;
        }
        // Only a strictly higher remote version triggers a merge: local 3 with remote 4 merges,
        // while local 4 with remote 4 calls onfinish(null).
        if (verLocal.packetVerInfos[packetid].listverid < lRemteInfo.ver)
        {
            this.packetiInfos[packetid] = lRemteInfo;
            Debug.Log("(ver)packet有新版本改变:" + packetid + " 下载同步");
        }
        else
        {
            onfinish(null);
            Debug.Log("(ver)packet版本已经是最新" + packetid);
            return;
        }

        MergeVersion(packetid, verLocal, onfinish);
    }

    private void MergeVersion(string packetid, LocalVersion verLocal, Action<List<PacketResInfo>> onfinish)
    {
        Debug.Log("开始服务器文件与本地文件信息混合");
        int addcount = 0;
        int updatecount = 0;
        List<PacketResInfo> list = new List<PacketResInfo>();
        RemotePacketInfo lRemteInfo = this.packetiInfos[packetid];
        PacketVerInfo llocalInfo = verLocal.packetVerInfos[packetid];
        Debug.Log("check packet=====================>" + packetid);
        // The local version is raised to the remote one before the files are merged.
        llocalInfo.listverid = lRemteInfo.ver;
        Dictionary<string, RemotePacketInfo.FileInfo> files = lRemteInfo.files;
        foreach (KeyValuePair<string, RemotePacketInfo.FileInfo> item in files)
        {
            Debug.Log("check files=====>" + item.Key);
            // Every remote file is marked NeedUpdate whether it was listed locally or not; files
            // found only in the local list are left as they are.
            if (llocalInfo.listfiles.ContainsKey(item.Key))
            {
                PacketResInfo existing = llocalInfo.listfiles[item.Key];
                // A known file keeps its save path and takes the remote size and URL.
                existing.size = item.Value.length;
                existing.state = ResState.ResState_NeedUpdate;
                existing.url = new Uri(new Uri(lRemteInfo.urlbase + "/"), item.Key).AbsoluteUri;
                list.Add(existing);
                updatecount++;
                Debug.Log("(ver)update:" + item.Key);
            }
            else
            {
                Debug.Log("(ver)add:" + item.Key);
                PacketResInfo lResInfo = new PacketResInfo(packetid, item.Key, item.Value.length);
                lResInfo.state = ResState.ResState_NeedUpdate;
                lResInfo.url = new Uri(new Uri(lRemteInfo.urlbase + "/"), item.Key).AbsoluteUri;
                // Saved where the install path saves it.
                lResInfo.savepath = lResInfo.compressType != CompressType.none ? Path.Combine(Config.packetidToTempPath(packetid), lResInfo.path) : Path.Combine(llocalInfo.resSavePathBase, lResInfo.path);
                llocalInfo.listfiles.Add(item.Key, lResInfo);
                list.Add(lResInfo);
                addcount++;
            }
        }
        Debug.Log("(ver)addcount:" + addcount + ",updatecount:" + updatecount);
        // With an empty remote file list nothing is saved, so the raised version exists in memory
        // only.
        if (addcount > 0 || updatecount > 0)
        {
            verLocal.SaveGroup(packetid);
        }
        // onfinish receives the list even when it is empty.
        onfinish(list);
    }
}
