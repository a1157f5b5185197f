/*
 * Shows the loading panel on message 15086 and hides it on 15087; 15085 is registered but does
 * nothing, and every message is reported as handled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : PanelUIBehaviour
{
    public LoadingPanel()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            15086,
            15087,
            15085
        };
        RegisterSelf(this, this.msgids);
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 15085:
                break;
            case 15086:
                base.open(true);
                break;
            case 15087:
                base.close(true);
                break;
        }
        return true;
    }
}
