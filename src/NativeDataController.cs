/*
 * Maps a numeric network state string to one broadcast: 0 sends not-reachable, 2 sends
 * reachable-over-WiFi, 1 and 3 both send id 18078, and other numbers send nothing. int.Parse
 * throws on non-numeric text.
 */
using UnityEngine;

public class NativeDataController : DataControllerBase
{
    void Awake()
    {
        name = "NativeDataController";
        ConvertInstance();
    }
    public void receiveNativeNetWorkState(string state) {
        switch (int.Parse(state))
        {
            case 0:
                SendMsg(new MessageBase(OpCode.CMD_Systemconfigdatanotreachable));
            break;
            case 1:
                 SendMsg(new MessageBase(18078));
                break;
             case 2:
                SendMsg(new MessageBase(OpCode.CMD_Systemconfigdatareachablewifi)); 
                 break;
            case 3:
                SendMsg(new MessageBase(18078));
                break;
            default:
                break;
        }
    }
}
