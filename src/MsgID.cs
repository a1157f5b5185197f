/// <summary>
/// Message ids of the bookshelf UI (tiles, detail panel) and its requests.
/// </summary>
public class MsgID
{
    // UI (15000)
    public const ushort SENDTIPS = 15004;
    /// <summary>
    /// This aliases an OpCode id (15034 here, and 15038 and 15041 below), so a listener registered
    /// under either name also receives messages sent under the other.
    /// </summary>
    public const ushort SUBAPPBEANCHANGE = OpCode.CMD_Cloudappdataupdate;
    public const ushort SUBAPPMSGUIDELETE = 15036;
    public const ushort SUBAPPMSGUIDELETECANCEL = 15037;
    public const ushort DOWNICONFIN = OpCode.Cmd_SubAppResourceChanged;
    public const ushort SUBAPPREFRESH = 15039;
    public const ushort CREATESUBAPP = OpCode.CMD_Cloudappdatagetallapps;
    public const ushort SUBAPPOPEN = 15042;
    public const ushort OPENUI = 15043;
    /// <summary>
    /// OpCode.CMD_UITopViewCtrlCloseLoading is defined as this id, so a message sent under that
    /// name reaches the REFRESHERROR handlers.
    /// </summary>
    public const ushort REFRESHERROR = 15044;
    public const ushort SUBAPPCHANGETRAN = 15045;
    public const ushort LISTTOLINE = 15046;
    public const ushort LINETOLIST = 15047;
    public const ushort CHANGEAPPDISPLAYTYPE = 15052;
    public const ushort SUBAPPMSGDELETEPROPER = 15053;
    public const ushort SUBAPPMSGDELETEALL = 15054;
    public const ushort REFRESHUI = 15055;

    // requests, which subAppPanelCtrl and UpdatePanelUI send in the same sequences
    public const ushort CANCELDOWNTASK = 6022;
    /// <summary>
    /// These request ids sit in different bands (6038 is ResourceMsg, 18090 is DataMsg and 27016 is
    /// AppMsg), so their listeners' exceptions go to different managers' HandleError.
    /// </summary>
    public const ushort ADDZIPIDNET = 6038;
    public const ushort DELUNLIST = 18021;
    public const ushort RESUMEDOWNLOAD = QUAROVEL.MsgIDs.RESDOWNLOAD_START_ORDER;
    /// <summary>
    /// PAUSEDOWNLOADONE and PAUSEDOWNLOAD share one value, so a handler cannot tell which of the
    /// two names was sent.
    /// </summary>
    public const ushort PAUSEDOWNLOADONE = QUAROVEL.MsgIDs.RESDOWNLOAD_PAUSE_ORDER;
    public const ushort PAUSEDOWNLOAD = QUAROVEL.MsgIDs.RESDOWNLOAD_PAUSE_ORDER;
    public const ushort SAVEPLAYERPREFS = OpCode.CMD_Systemconfigdataswitch;
    public const ushort REFRESHCLOUDSUBAPPLIST = OpCode.CMD_Cloudappdatarequestapps;
    public const ushort DELADDZIPIDNET = 18090;
    public const ushort SUBAPPADDSUBBEAN = 18091;
    public const ushort ADZIPRESPARA = 18092;
    public const ushort CANCELUPDATE = 18095;
    public const ushort ADINSTALLZIP = 27016;
    public const ushort NETWORKSETTING = 27017;
}
