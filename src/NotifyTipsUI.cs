/*
 * Shows a sliding notice bar for MSG_UI_SHOW_CANCEL messages, writing the tip text under
 * Button/errormsg and moving the panel to y -240. The bar then either waits for a click that sends
 * the tip's yesmsgs, or closes itself after two seconds. Opening runs in a coroutine, and a tip
 * shown while another is open waits until that one has slid shut. Closing slides back to the
 * origin before base.close runs. The fields isopen, coroutine, autoclose and closeTween keep these
 * steps from overlapping.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class NotifyTipsUI : PanelUIBehaviour
{
    private bool isopen=false;
    private Coroutine coroutine;
    private Coroutine autoclose;
    private Tween closeTween;

    void Awake()
    {
        msgids = new ushort[]
                {
                    MessageConst.MSG_UI_SHOW_CANCEL,
                    MessageConst.MSG_UI_HIDE_CANCEL
                };
        RegisterSelf(this, msgids);
    }
    void Start()
    {
        
    }
    public override bool HandleMessage(MessageBase msg)
    {

        switch (msg.msgID)
        {

            case MessageConst.MSG_UI_HIDE_CANCEL:
                break;
            case MessageConst.MSG_UI_SHOW_CANCEL:
                ObjectMessage showloadingMsg = msg as ObjectMessage;
                TipsBean bean = showloadingMsg.value as TipsBean;

                GameObject yesbutton = transform.Find("Button").gameObject;


                transform.Find("Button/errormsg").GetComponent<Text>().text = bean.message;
                open();

                if (bean.yesmsgs != null && bean.yesmsgs.Length > 0)
                {
                    // When the tip has messages, no timer starts. The first click removes all
                    // listeners and then sends each message in order.
                    yesbutton.GetComponent<Button>().onClick.AddListener(delegate ()

                    {
                        yesbutton.GetComponent<Button>().onClick.RemoveAllListeners();
                        for (int i = 0; i < bean.yesmsgs.Length; i++)
                        {
                            SendMsg(bean.yesmsgs[i]);
                        }

                    });
                }
                else
                {
                    // A tip without messages closes itself after two seconds.
                    autoclose = StartCoroutine(_autoclose());
                }

                break;
        }

        return true;
    }
    IEnumerator _autoclose()
    {
        yield return new WaitForSeconds(2);
        close();
    }
    public override void open(bool turnblockedRaycast = true)

    {
        // An earlier tip's auto-close timer is stopped, so it cannot close this tip early.
        if (autoclose != null)
        {
            StopCoroutine(autoclose);
        }
        // Only one opening coroutine runs at a time; a call made while one is pending starts
        // nothing new, though its text has already been written.
        if (coroutine == null)
        {
            coroutine = StartCoroutine(_open());
        }
    }
    IEnumerator _open()
    {

        // Waits until any open bar has closed, slides this one in over 0.5 s, and marks it open
        // only once the tween has stopped.
        yield return new WaitWhile(() => isopen == true);
        base.open();
        Tween t = transform.DOLocalMove(new Vector3(0, -240f, 0), 0.5f);
        yield return new WaitUntil(() => t.IsPlaying() == false);
        isopen = true;
        StopCoroutine(_open());
        coroutine = null;
    }
    public override void close(bool turnblockedRaycast = true)
    {
        // close does nothing before the slide-in finishes or while a slide-out is still playing;
        // isopen turns false only when the slide-out completes.
        if (isopen == false)
        {
            return;
        }
        if (closeTween!=null && closeTween.IsPlaying()==true)
        {
            return;
        }
        closeTween = transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f).OnComplete(() =>
        {
            isopen = false;
            base.close();

        });
    }


}
