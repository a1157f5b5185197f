/*
 * Holds one packet's version list: a version number, a file count and a dictionary of
 * PacketResInfo entries keyed by relative path. SaveLocal writes the list as a
 * "Ver:..|FileCount:.." header followed by one line per file. Read and ReadLocal parse that text
 * back, building each file's download URL and save path and adjusting its state from files already
 * on disk. The getNeed... methods select files by state for the download, update and decompress
 * steps.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public class PacketVerInfo : VerInfo
{
    public Dictionary<string, PacketResInfo> listfiles = new Dictionary<string, PacketResInfo>();
    private string rooturl = string.Empty;

    public PacketVerInfo(string packetid)
    {
        this.packetid = packetid;
        savepath = Config.packetidToVerInfoPath(packetid);
        this.resSavePathBase = Config.packetidToCachePath(packetid);
        this.resname = Config.PlatformPacketid(packetid) + ".ver.txt";
        this.Tag += "@verinfo@packet";
    }
    /// <summary>
    /// This form does not set savepath, resSavePathBase or resname itself.
    /// </summary>
    public PacketVerInfo(string packetid, int groupfilecount)
    {
        this.packetid = packetid;
        this.groupfilecount = groupfilecount;
        this.Tag += "@verinfo@packet";
    }
    public string Rooturl
    {
        get
        { return rooturl; }
        set
        {
            rooturl = value;
            url = new Uri(new Uri(rooturl + "/"), resname).AbsoluteUri;
        }
    }
    public string resUriBase
    {
        get
        {
            // Uses the same join as Rooturl and gives the folder URL that Read resolves each
            // listed file's path against.
            return new Uri(new Uri(rooturl + "/"), Config.PlatformPacketid(packetid)).AbsoluteUri;
        }
        private set { }
    }
    public string packetid = string.Empty;

    public List<PacketResInfo> getNeedHandleResinfos()
    {
        List<PacketResInfo> infos = new List<PacketResInfo>();
        foreach (PacketResInfo item in listfiles.Values)
        {
            // Keeps states whose numeric value has a nonzero last digit; for example, 21 is kept
            // and 20 is not.
            if ((int)item.state % 10 >= 1)
            {
                infos.Add(item);
            }
        }
        return infos;
    }

    public List<PacketResInfo> getNeedUpdateResinfos()
    {
        List<PacketResInfo> infos = new List<PacketResInfo>();
        foreach (PacketResInfo item in listfiles.Values)
        {
            if (item.state == ResState.ResState_InUpdate || item.state == ResState.ResState_NeedUpdate)
            {
                infos.Add(item);
            }
        }
        return infos;
    }

    public List<PacketResInfo> getNeedDownResinfos()
    {
        List<PacketResInfo> infos = new List<PacketResInfo>();
        foreach (PacketResInfo item in listfiles.Values)
        {
            if (item.state == ResState.ResState_InDown || item.state == ResState.ResState_UseRemote)
            {
                infos.Add(item);
            }
        }
        return infos;
    }

    public List<PacketResInfo> getPendingDecompressResinfos()
    {
        List<PacketResInfo> infos = new List<PacketResInfo>();
        foreach (PacketResInfo item in listfiles.Values)
        {
            if (item.state == ResState.ResState_NeedDecompress)
            {
                infos.Add(item);
            }
        }
        return infos;
    }
    public void SaveLocal()
    {
        // The header takes listverid and groupfilecount, and each following line is the entry's
        // ToString, so the file round-trips through Read.
        string txt = "Ver:" + listverid + "|FileCount:" + groupfilecount + "\n";
        foreach (KeyValuePair<string, PacketResInfo> item in listfiles)
        {
            txt = txt + item.Value.ToString() + "\n";
        }
        // File.Create replaces any existing file at savepath.
        using (FileStream fs = File.Create(savepath))
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(txt);
            fs.Write(data, 0, data.Length);
            fs.Close();
            fs.Dispose();
        }
    }
    public bool Read(string txt)
    {
        // Splitting on both \n and \r with empty entries removed lets LF and CRLF files parse the
        // same way.
        string[] txtarry = txt.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
        if (txtarry.Length == 0)
        {
            return false;
        }
        foreach (string line in txtarry)
        {
            // The header is found by "Ver:" anywhere in the line; "Ver:3|FileCount:10" splits into
            // "3" and "10".
            if (line.IndexOf("Ver:") >= 0)
            {
                Debug.Log("sssff" + txt);
                string[] header = line.Split(new string[] { "Ver:", "|FileCount:" }, StringSplitOptions.RemoveEmptyEntries);
                Debug.Log("sssff" + header[0]);
                this.groupfilecount = int.Parse(header[1]);
                this.listverid = int.Parse(header[0]);
            }
            else
            {
                // A file line is "path|size" or "path|size|state"; without a state the file is
                // taken as UseRemote.
                string[] fields = line.Split('|');
                // Rooted paths and paths with a ".." segment are skipped, so no entry resolves
                // outside the packet folders.
                if (!IsContainedPath(fields[0]))
                {
                    Debug.Log("(ver)skip file:" + fields[0]);
                    continue;
                }
                // A repeated path overwrites the earlier entry, and listfiles is not cleared
                // before reading, so entries from an earlier read stay.
                listfiles[fields[0]] = new PacketResInfo(packetid, fields[0], int.Parse(fields[1]));
                PacketResInfo linfo = listfiles[fields[0]];
                int state = (int)ResState.ResState_UseRemote;
                if (fields.Length > 2)
                {
                    state = int.Parse(fields[2]);
                }

                linfo.state = (ResState)state;
                linfo.url = new Uri(new Uri(this.resUriBase + "/"), linfo.path).AbsoluteUri;
                if (linfo.compressType != CompressType.none)
                {
                    linfo.savepath = Path.Combine(Config.packetidToTempPath(this.packetid), linfo.path);
                }
                else
                {
                    linfo.savepath = Path.Combine(resSavePathBase, linfo.path);
                }

                // These checks use the state read from the line: a UseRemote file with a temp or
                // saved copy on disk becomes InDown, and a NeedUpdate file with one becomes
                // InUpdate.
                if (state == (int)ResState.ResState_UseRemote)
                {
                    if (File.Exists(linfo.tmppath) || File.Exists(linfo.savepath))
                    {
                        linfo.state = ResState.ResState_InDown;
                    }
                }
                if (state == (int)ResState.ResState_NeedUpdate)
                {
                    if (File.Exists(linfo.tmppath) || File.Exists(linfo.savepath))
                    {
                        linfo.state = ResState.ResState_InUpdate;
                    }
                    // Update entries get their URL passed through Config.baseURLToUpdateURL
                    // whether or not a copy exists.
                    linfo.url = Config.baseURLToUpdateURL(linfo.url);
                }

            }
        }
        // Returns false when no file entry exists, even if a header was read.
        if (this.listfiles.Count == 0)
        {
            return false;
        }
        return true;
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
    public override bool ReadLocal(string filename)
    {
        string txt = null;
        // Reads the whole file into memory and decodes it as UTF-8; File.OpenRead throws if the
        // file is missing.
        using (FileStream fs = File.OpenRead(filename))
        {
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, data.Length);
            txt = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
            fs.Close();
            fs.Dispose();
        }
        return Read(txt);
    }
}
