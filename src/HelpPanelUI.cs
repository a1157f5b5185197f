using UnityEngine;
using UnityEngine.UI;

public class HelpPanelUI : PanelUIBehaviour
{
    public HelpPanelUI()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // 15072 opens the help panel and 15073 closes it.
        this.msgids = new ushort[]
        {
            MessageConst.MSG_UI_HELP_OPEN,
            15073
        };
        RegisterSelf(this, this.msgids);
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MessageConst.MSG_UI_HELP_OPEN:
                base.open(true);
                break;

            case 15073:
                base.close(true);
                break;
        }
        return true;
    }
}
