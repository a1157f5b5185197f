using UnityEngine;

/// <summary>
/// Routes download task messages to the base controller's task methods and forwards task requests
/// by task type.
/// </summary>
public class ResDownloadCtrl : DownloadCtrlBase {

    void Awake()
    {
        RegisterSelf(this, new ushort[]{OpCode.CMD_DowmloadControllerRegisterTask,
            OpCode.CMD_DowmloadControllerStartTask,
            OpCode.CMD_DowmloadControllerPauseTask,
        OpCode.CMD_DowmloadControllerStopTask,
        OpCode.CMD_DowmloadControllerStopAll,
        OpCode.CMD_DowmloadControllerRequestTask,
        QUAROVEL.MsgIDs.DOWNLOAD_RESTART_TASK,
        3010,
            OpCode.CMD_DowmloadControllerRequestTaskForSError,
                OpCode.CMD_DowmloadControllerRequestTaskForNoOrder});
        ConvertInstance();
    }
    public override bool HandleMessage(MessageBase msg)
    {
        #region Ӳ¼ع


        switch (msg.msgID)
        {
            case OpCode.CMD_DowmloadControllerStartTask:
                ObjectMessage reoquestMsg = msg as ObjectMessage;
                StartTask(reoquestMsg.value as DownResTask);
                break;
            case OpCode.CMD_DowmloadControllerPauseTask:
                ObjectMessage reoquestMsg1 = msg as ObjectMessage;
                PauseTask(reoquestMsg1.value as DownResTask);
                break;
            case OpCode.CMD_DowmloadControllerStopTask:
                ObjectMessage reoquestMsg2 = msg as ObjectMessage;
                StopTask(reoquestMsg2.value as DownResTask);
                break;
            case OpCode.CMD_DowmloadControllerRegisterTask:
                ObjectMessage reoquestMsg3 = msg as ObjectMessage;
                CreateTask(reoquestMsg3.value as DownResTask);
                break;
            case OpCode.CMD_DowmloadControllerRequestTask:
                ObjectMessage reoquestMsg4 = msg as ObjectMessage;
                // Defaults to the packet-result id, so WWW, HTTP and unknown task types all go
                // there; only stream data tasks use their own id.
                ushort msgid = OpCode.CMD_Packetresdatatwogetdone;
                switch ((reoquestMsg4.value as TaskBase).type)
                {
                    case TaskType.WWWDownTask:
                        msgid = OpCode.CMD_Packetresdatatwogetdone;
                        break;
                    case TaskType.HttpDownTask:
                        msgid = OpCode.CMD_Packetresdatatwogetdone;
                        break;
                    case TaskType.StreamDataTask:
                        msgid = OpCode.Cmd_DownloadControllerRequestTask_DataTask;
                        break;
                    default:
                        break;
                }
                ObjectMessage datamsg = new ObjectMessage(msgid, reoquestMsg4.value);
                SendMsg(datamsg);
                break;
            case OpCode.CMD_DowmloadControllerRequestTaskForNoOrder:
                ObjectMessage reoquestMsg5 = msg as ObjectMessage;
                ushort msgid1 = OpCode.CMD_DowmloadControllerRequestTask_NoOrder;
                ObjectMessage datamsg1 = new ObjectMessage(msgid1, reoquestMsg5.value);
                SendMsg(datamsg1);
                break;
            case OpCode.CMD_DowmloadControllerStopAll:
                StopAll();
                break;
            case OpCode.CMD_DowmloadControllerRequestTaskForSError:
                ObjectMessage reoquestMsg6 = msg as ObjectMessage;
                // The error wraps the original message and its value and is thrown out of
                // HandleMessage for the caller to handle.
                MessageException reqest6 = new MessageException();
                reqest6.errorentry = new ErrorHandleEntry();
                reqest6.errorentry.errormsg = msg;
                reqest6.errorentry.info = reoquestMsg6.value;
                throw reqest6;
            default:
                break;
            #endregion
        }
        return true;
    }
}
