/*
 * Support panel that opens and closes on MSG_UI_QA_OPEN and MSG_UI_QA_HIDE. One button copies the
 * configured QQ number and another dials the configured phone number, both through AndroidHelper.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Android;
using DG.Tweening;

public class QAPanelUI : PanelUIBehaviour
{
    /// <summary>
    /// Both values are read from ExtConfig once, when the component instance is created.
    /// </summary>
    private string QAQQNumber = ExtConfig.QA_QQ;
    private string QAPhoneNumber = ExtConfig.QA_TEL;

    void Awake()
    {
        msgids = new ushort[]
                {
                    MessageConst.MSG_UI_QA_OPEN,
                    MessageConst.MSG_UI_QA_HIDE
                };
        RegisterSelf(this, msgids);
    }

    void Start()
    {
        // Buttons are bound in Start, so each is looked up by child name once.
        transform.Find("CopyButton").GetComponent<Button>().onClick.AddListener(CopyQQNumber);
        transform.Find("CallButton").GetComponent<Button>().onClick.AddListener(CallPhone);
    }

    void Update()
    {

    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MessageConst.MSG_UI_QA_OPEN:
                open();
                break;
            case MessageConst.MSG_UI_QA_HIDE:
                close();
                break;
            default:
                break;
        }
        return true;
    }

    private void CopyQQNumber()
    {
        AndroidHelper.CopyText(QAQQNumber);
    }
    private void CallPhone()
    {
        AndroidHelper.CallPhone(QAPhoneNumber);
    }

}
