/*
 * Shows this panel when message 15080 arrives; its SettingButton then opens the auth setting
 * through AndroidHelper.OpenAuthSetting and sends message 27010.
 */
using UnityEngine;
using UnityEngine.UI;

public class AuthPanelUI : PanelUIBehaviour
{
    public AuthPanelUI()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            15080
        };
        RegisterSelf(this, this.msgids);
    }

    // Use this for initialization
    private void Start()
    {
        base.GetUI("buttom/SettingButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate ()
        {
            AndroidHelper.OpenAuthSetting();
            base.SendMsg(new MessageBase(27010));
        });
    }

    public override bool HandleMessage(MessageBase msg)
    {
        // Every message returns true, including IDs other than 15080, which leave the panel
        // unchanged.
        if (msg.msgID == 15080)
        {
            base.open(true);
        }
        return true;
    }
}
