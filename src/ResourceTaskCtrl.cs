/*
 * Receives task commands by message and calls the matching base-class method on the ResTask
 * carried. It routes each finished task (6007) back to the order controller for its type, and
 * rethrows a RES_HANDLE_ERROR report as a MessageException holding the message and its payload.
 */
using UnityEngine;

public class ResourceTaskCtrl : ResourceController
{
    void Awake()
    {
        // 6001 to 6004 and 6006 come from ResLoadOrderCtrl and ResModifyOrderCtrl; 6007 reports a
        // finished task.
        msgids = new ushort[]{
            6001,    //register task
            6002,   //start task
            6003,  //puase task
            6004,   //stop task
            6006,
            6007,
            QUAROVEL.MsgIDs.RES_HANDLE_ERROR
          };

        RegisterSelf(this, msgids); //register before convertinstance
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            
            case 6001:
                {

                    ObjectMessage cmsg = msg as ObjectMessage;


                    CreateTask(cmsg.value as ResTask);
                }
                break;
            case 6002:
                {
                    ObjectMessage cmsg = msg as ObjectMessage;
                    StartTask(cmsg.value as ResTask);
                }
                break;
            case 6003:
                {
                    ObjectMessage cmsg = msg as ObjectMessage;
                    PauseTask(cmsg.value as ResTask);
                }
                break;
            
            case 6004:
                {
                    ObjectMessage cmsg = msg as ObjectMessage;
                    StopTask(cmsg.value as ResTask);
                }
                break;
            case 6007:
                {
                    ObjectMessage cmsg = msg as ObjectMessage;
                    // Load and file tasks go to ResLoadOrderCtrl (18062) and decompress tasks to
                    // ResModifyOrderCtrl (18072); any other type falls back to 18062.
                    ushort msgtype = 18062;
                    switch ((cmsg.value as TaskBase).type)
                    {
                        case TaskType.WWWLoadTask:
                            msgtype = 18062;
                            break;
                        case TaskType.DecompressTask:
                            msgtype = 18072;
                            break;
                        case TaskType.FileLoadTask:
                            msgtype = 18062;
                            break;
                        default:
                            break;
                    }
                    ObjectMessage sendmsg = new ObjectMessage(msgtype, cmsg.value);
                    SendMsg(sendmsg);
                }
                break;
            case QUAROVEL.MsgIDs.RES_HANDLE_ERROR:
                {
                    ObjectMessage cmsg = msg as ObjectMessage;

                    MessageException exception = new MessageException();
                    exception.errorentry = new ErrorHandleEntry();
                    exception.errorentry.errormsg = msg;
                    exception.errorentry.info = cmsg.value;
                    // The throw leaves HandleMessage, so this case needs no break and never
                    // returns true.
                    throw exception;
                }
            case 6006:
                {
                    // Sent by both order controllers before they drop all their data.
                    StopAll();
                }
                break;

            default:
                break;
        }
        return true;
    }



}
