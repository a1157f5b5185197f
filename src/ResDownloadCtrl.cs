/*
 * Routes download-controller messages to the inherited start, pause, stop, create and stop-all
 * methods, passing the task carried in the message. A task request is answered with a new message
 * whose id depends on the task's type. A no-order request is passed on under its own reply id, and
 * a server-error request is turned into a thrown MessageException.
 */
using UnityEngine;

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
                // The as cast gives null when the value is not a DownResTask, and that null is
                // what reaches the inherited method; the same holds for the next three cases.
                ObjectMessage startMsg = msg as ObjectMessage;
                StartTask(startMsg.value as DownResTask);
                break;
            case OpCode.CMD_DowmloadControllerPauseTask:
                ObjectMessage pauseMsg = msg as ObjectMessage;
                PauseTask(pauseMsg.value as DownResTask);
                break;
            case OpCode.CMD_DowmloadControllerStopTask:
                ObjectMessage stopMsg = msg as ObjectMessage;
                StopTask(stopMsg.value as DownResTask);
                break;
            case OpCode.CMD_DowmloadControllerRegisterTask:
                ObjectMessage registerMsg = msg as ObjectMessage;
                CreateTask(registerMsg.value as DownResTask);
                break;
            case OpCode.CMD_DowmloadControllerRequestTask:
                ObjectMessage doneMsg = msg as ObjectMessage;
                // WWW and Http tasks, and any type not listed, get the packet-resource reply id;
                // only a StreamDataTask gets the data-task id. The reply carries the same task
                // object.
                ushort msgid = OpCode.CMD_Packetresdatatwogetdone;
                switch ((doneMsg.value as TaskBase).type)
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
                ObjectMessage datamsg = new ObjectMessage(msgid, doneMsg.value);
                SendMsg(datamsg);
                break;
            case OpCode.CMD_DowmloadControllerRequestTaskForNoOrder:
                ObjectMessage cacheMsg = msg as ObjectMessage;
                ObjectMessage datamsgFromCache = new ObjectMessage(OpCode.CMD_DowmloadControllerRequestTask_NoOrder, cacheMsg.value);
                SendMsg(datamsgFromCache);
                break;
            case OpCode.CMD_DowmloadControllerStopAll:
                StopAll();
                break;
            case OpCode.CMD_DowmloadControllerRequestTaskForSError:
                ObjectMessage errorMsg = msg as ObjectMessage;
                // The error entry keeps the whole message and its value. The throw ends
                // HandleMessage here, so this case never returns true.
                MessageException exception = new MessageException();
                exception.errorentry = new ErrorHandleEntry();
                exception.errorentry.errormsg = msg;
                exception.errorentry.info = errorMsg.value;
                throw exception;
            default:
                break;
            #endregion
        }
        return true;
    }
}
