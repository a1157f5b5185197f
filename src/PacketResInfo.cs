/*
 * Describes one file of a packet, deriving its temp path, path segments, file name and base name
 * from the relative name it is given.
 */
using System;
public class PacketResInfo : ResInfo
{
    public string tmppath;
    public PacketResInfo(string packetid, string name, int size)
    {
        type = InfoType.PacketInfo;
        this.path = name;
        this.size = size;
        dataid = packetid;
        tmppath = Config.packetidToTempPath(packetid) + name;
        this.PathList = ResInfo.GetPathList(name);
        this.FileName = this.PathList[this.PathList.Length - 1];
        // The base name stops at the first dot, so "a.b.png" gives "a".
        this.resname = this.FileName.Split('.')[0];
        this.Tag += "@packet";
    }

    public override string ToString()
    {
        // Writes "path|size|state", the line format that PacketVerInfo.Read parses back.
        return this.path + "|" + this.size + "|" + (int)this.state;
    }
}
