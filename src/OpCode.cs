/// <summary>
/// Message ids of the data, download and user controllers.
/// </summary>
public class OpCode
{
    // download (3000)
    public const ushort CMD_DowmloadControllerRegisterTask = 3001;
    public const ushort CMD_DowmloadControllerStartTask = 3002;
    public const ushort CMD_DowmloadControllerPauseTask = 3003;
    public const ushort CMD_DowmloadControllerStopTask = 3004;
    public const ushort CMD_DowmloadControllerStopAll = 3005;
    public const ushort CMD_DowmloadControllerRequestTaskForNoOrder = 3007;
    public const ushort CMD_DowmloadControllerRequestTask = 3008;
    public const ushort CMD_DowmloadControllerRequestTaskForSError = 3009;

    // net (9000)
    public const ushort CMD_NetWorkRequestLoginUser = MessageConst.CMD_NET_ALLLOCAL_DATA;

    // UI (15000)
    public const ushort CMD_Cloudappdataupdate = 15034;
    public const ushort Cmd_SubAppResourceChanged = 15038;
    public const ushort CMD_Cloudappdatagetallapps = 15041;
    // sent when the book list comes back empty (request failed or no apps): the bookshelf's
    // error panel with its refresh button (SubAppUI handles it as MsgID.REFRESHERROR)
    public const ushort CMD_UITopViewCtrlCloseLoading = MsgID.REFRESHERROR;
    public const ushort CMD_UITopViewCtrlDeleteFinishAction = 15057;

    // data (18000)
    // the finish id of a packet's download order (PacketResCtrl): downloaded, install next (tag 301)
    public const ushort CMD_PacketdataNormaladdinfo = 18017;
    // sent as 18018 (packet config loaded: installed, tag 303) and 18019 (update order
    // announced by PacketResCtrl: tag 302) and handled under these names
    public const ushort CMD_PacketdataNormaladdfile = 18018;
    public const ushort CMD_PacketdataAddconfig = 18019;
    // sent as MSG_RES_RECORD_DEL (= CMD_Cloudappdataremoveapp) when a book is deleted: its packet
    // config goes with its record
    public const ushort CMD_PacketdataClean = 18088;
    public const ushort CMD_PacketconfigChanggestate = 18010;
    public const ushort CMD_DatasIndexerpackageaddinfo = 18011;
    public const ushort CMD_TargethandlerFreshposition = 18012;
    public const ushort CMD_Localpacketinit = 18014;
    public const ushort CMD_Packetdatagetpacketconfig = 18015;
    public const ushort CMD_PacketdataSsaddinfo = 18016;
    public const ushort CMD_PacketdataUpdateconfig = 18020;
    public const ushort CMD_DowmloadControllerRegisterOrder = 18024;
    public const ushort CMD_Cloudappdatastatepause = QUAROVEL.MsgIDs.RESDOWNLOAD_PAUSE_ORDER;
    public const ushort CMD_Packetresdatatwogetdone = QUAROVEL.MsgIDs.RESDOWNLOAD_DONE_TASK;
    public const ushort Cmd_DownloadControllerRequestTask_DataTask = QUAROVEL.MsgIDs.STREAMRESDOWNLOAD_DONE_TASK;
    public const ushort CMD_DowmloadControllerRequestTask_NoOrder = QUAROVEL.MsgIDs.STREAMRESDOWNLOAD_DONE_ORDER_FROM_CACHE;
    public const ushort CMD_Systemconfigdataswitch = 18075;
    public const ushort CMD_Systemconfigdatanotreachable = 18076;
    public const ushort CMD_Systemconfigdatareachablewifi = 18077;
    // sent as CMD_Systemconfigdatanotreachable (native network state 0), handled under this name
    public const ushort CMD_Cloudappdatastatenetunreachable = CMD_Systemconfigdatanotreachable;
    public const ushort CMD_Cloudappdatarequestlocalappdatas = 18082;
    public const ushort CMD_Cloudappdataregisterimportapps = 18083;
    public const ushort CMD_Cloudappdataget_Forhandlebegindown = 18084;
    public const ushort CMD_Cloudappdatarequestapps = 18085;
    public const ushort CMD_Cloudappdatahandleresource = 18086;
    public const ushort CMD_Cloudappdataget = QUAROVEL.MsgIDs.GET_SUB_APP;
    public const ushort CMD_Cloudappdataremoveapp = 18088;
    public const ushort CMD_Cloudappdataclean = 18089;
    public const ushort CMD_Cloudappdispose = 18094;
    public const ushort CMD_Wxuserdatarequest = 18096;
    public const ushort CMD_Wxuserdatarefresh = 18097;
    public const ushort CMD_Wxuserdatachange = 18098;
    public const ushort CMD_Wxuserdataupdatedone = 18099;
    public const ushort CMD_Wxuserdataclean = 18100;
    public const ushort CMD_Wxuserdataget = 18102;
    public const ushort CMD_Wxuserdataupdate = 18105;
    public const ushort CMD_Guestuserdatarequest = 18107;
    public const ushort CMD_Guestuserdatarefresh = 18109;
    public const ushort CMD_Guestuserdatachange = 18110;
    public const ushort CMD_Guestuserdataclean = 18111;
    public const ushort CMD_Guestuserdataupdatedone = 18112;
    public const ushort CMD_Guestuserdataget = 18113;
    public const ushort CMD_GuestUserdataupdate = 18116;

    // user (24000)
    public const ushort CMD_PacketresdataOnlywifi_ResultNet = 24004;
    public const ushort CMD_PacketresdataOnlywifi = 24008;
}
