using System.Collections.Generic;

/// <summary>
/// What a resource unit holds once loaded; ResloadInfo.handleData switches on it.
/// </summary>
public enum InfoType
{
    none = 0,
    TextInfo,
    TextureInfo,
    ABInfo,
    StreamInfo,
    ZipInfo,
    PacketInfo
}

/// <summary>
/// Kind of task; the factory picks the runner by it. FileLoadTask has no task class.
/// </summary>
public enum TaskType
{
    HttpDownTask,
    WWWDownTask,
    StreamDataTask,
    WWWLoadTask,
    FileLoadTask,
    DecompressTask
}

/// <summary>
/// Archive type. none and Zip_None are the same value: both mean "not compressed".
/// </summary>
public enum ZipType
{
    none = 0,
    Zip_None = 0,
    lzma = 1
}

/// <summary>
/// Older spelling of "not compressed"; compared with ResInfo.compressType, so it is a ZipType.
/// </summary>
public static class CompressType
{
    public const ZipType none = ZipType.none;
}

/// <summary>
/// State of a packet file, saved as an int in the ver file. Ones digit 0 = done, otherwise pending.
/// </summary>
public enum ResState
{
    ResState_UseDownloaded = 10,
    ResState_UseRemote = 11,
    ResState_InDown = 12,
    ResState_NeedDecompress = 13,
    ResState_NeedUpdate = 21,
    ResState_InUpdate = 22
}

public enum DownloaderErrorID
{
    none = 0,
    httperror,
    timeout,
    reserror,
    rangeerror
}

/// <summary>
/// Download runner transitions; each equals the id of its target state
/// (init 51, active 52, pause 53, stop 54, save 55, finish 56, error 57).
/// </summary>
public static class DownloaderTranID
{
    public const ushort download = 52;
    public const ushort pause = 53;
    public const ushort stop = 54;
    public const ushort save = 55;
    public const ushort downfinish = 56;
    public const ushort error = 57;
}

/// <summary>
/// Resource runner state ids. 254 is stop (ResourceManager.DestoryAllRunner sends it).
/// </summary>
public static class ResHandlerStateID
{
    public const ushort initstate = 250;
    public const ushort activestate = 251;
    public const ushort pausestate = 252;
    public const ushort finishstate = 253;
    public const ushort stopstate = 254;
    public const ushort errorstate = 255;
}

/// <summary>
/// Resource runner transitions; each equals the id of its target state. finish and autofinish
/// both lead to the finish state.
/// </summary>
public static class ResHandlerTranID
{
    public const ushort start = ResHandlerStateID.activestate;
    public const ushort pause = ResHandlerStateID.pausestate;
    public const ushort finish = ResHandlerStateID.finishstate;
    public const ushort autofinish = ResHandlerStateID.finishstate;
    public const ushort stop = ResHandlerStateID.stopstate;
    public const ushort error = ResHandlerStateID.errorstate;
}

public enum OrderType
{
    none = 0,
    downloadResOrder,
    StreamDataOrder,
    ResModifyOrder,
    ResLoadOrder
}

public enum NetType
{
    none = 0
}

/// <summary>
/// Values of Config.getNetState(): 0 none, 1 carrier data, 2 wifi.
/// </summary>
public enum NetStatus
{
    NotReachable = 0,
    ReachableViaCarrierDataNetwork = 1,
    ReachableViaLocalAreaNetwork = 2
}

/// <summary>
/// Where a sub-app comes from; stored as a tag (4xx category).
/// </summary>
public enum SubAppOriginType
{
    cloud = 401,
    import = 402,
    custom = 403
}

/// <summary>
/// SubAppBean.type values used by the data side: Unzipped is set when a download starts (not yet
/// unzipped: the panel's and tile's download state), Downloading when the download has ended and
/// the packet is being installed (tag 301: their unzip state).
/// </summary>
public enum SubAppDataType
{
    download = 1,
    loading = 2,
    Unzipped = 3,
    Pause = 4,
    Downloading = 6
}

/// <summary>
/// SubAppBean.type values used by the panel states.
/// </summary>
public static class AppType
{
    public const ushort LOCAL = 2;
    public const ushort DOWNLOAD = 3;
    // the panel's paused state (resume shown): PauseDown marks the bean SubAppType.PAUSE
    public const ushort PENDINGDOWN = SubAppType.PAUSE;
    public const ushort DECOMPRESS = 6;
    public const ushort ERRPR = 7;
}

public static class SubAppType
{
    public const ushort PAUSE = 4;
}

/// <summary>
/// Sub-app tags. D_INSTALL is set by no code, so the "install" label shows for no app.
/// </summary>
public static class SubAppTag
{
    public const ushort D_INSTALL = 305;
}

/// <summary>
/// Packet config tags (3xx): 301 decompress failed, 302 needs update, 303 installed, 304 cleaned,
/// 306 download added.
/// </summary>
public static class ResConfigTag
{
    public const ushort ZIP = 301;
    public const ushort NET_UPDATE = 302;
    public const ushort NET_DOWNLOAD = 306;
}

public static class ResPathConfig
{
    public const string XLUA_BUNDLE = "xlua.bundle";
}

public delegate void readJsonFinish(Dictionary<string, string> datas);

/// <summary>
/// A unit that turns loaded bytes into its data.
/// </summary>
public interface IHandleInfoData
{
    void handleData(byte[] data);
}
