/// <summary>
/// The bands of message ids, each MessageBase.MsgSpan (3000) wide. The band picks the manager whose HandleError
/// handles an exception and whose SendMsg treats the message as local.
/// </summary>
public enum MessageID
{
    None = 0,
    DownMsg = 3000,
    ResourceMsg = 6000,
    NetMsg = 9000,
    ErrorMsg = 12000,
    UIMsg = 15000,
    DataMsg = 18000,
    SceneMsg = 21000,
    UserMsg = 24000,
    AppMsg = 27000,
    ExtendMsg = 30000,
}
