/*
 * Shows a modal two-button dialog described by a TipsBean sent with MSG_UI_SHOW_TIP: the title,
 * message and button labels are filled in and each button gets fresh listeners before the panel
 * slides in. The inner div slides up 840 units and fades in on open, then slides back down 840 and
 * fades out on close, so its closed resting place is 840 below the shown one. isopen becomes true
 * only after the open slide ends and false only when the close slide completes; coroutine and
 * closeTween keep opens and closes from overlapping.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogTipUI : PanelUIBehaviour
{
    private UnityEngine.UI.Button yesbutton;
    private UnityEngine.UI.Button nobutton;
    private Vector3 initlocalpostion;
    private bool isopen;
    private Coroutine coroutine;
    private Tween closeTween;
    public DialogTipUI()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            MessageConst.MSG_UI_SHOW_TIP,
            15001
        };
        RegisterSelf(this, this.msgids);
    }

    // Use this for initialization
    private void Start()
    {
        this.yesbutton = base.GetUI("div/YesButton").GetComponent<UnityEngine.UI.Button>();
        this.nobutton = base.GetUI("div/NoButton").GetComponent<UnityEngine.UI.Button>();
        this.initlocalpostion = base.transform.Find("div").localPosition;
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 15001:
                break;
            case MessageConst.MSG_UI_SHOW_TIP:
                // A dialog already showing starts closing here; its labels and text are replaced
                // immediately while it slides out.
                if (this.isopen)
                {
                    this.close(true);
                }
                TipsBean tipsBean = (msg as ObjectMessage).value as TipsBean;
                // Removing the old listeners keeps the buttons from also sending the previous
                // tip's messages.
                this.yesbutton.onClick.RemoveAllListeners();
                this.nobutton.onClick.RemoveAllListeners();
                // buttonNames needs at least two entries: index 0 labels the yes button and index
                // 1 the no button.
                this.yesbutton.GetComponentInChildren<UnityEngine.UI.Text>().text = tipsBean.buttonNames[0];
                this.nobutton.GetComponentInChildren<UnityEngine.UI.Text>().text = tipsBean.buttonNames[1];
                // Each button sends its listed messages, then closes the dialog.
                this.yesbutton.onClick.AddListener(delegate ()
                {
                    if (tipsBean.yesmsgs != null)
                    {
                        for (int i = 0; i < tipsBean.yesmsgs.Length; i++)
                        {
                            base.SendMsg(tipsBean.yesmsgs[i]);
                        }
                    }
                    this.close(true);
                });
                this.nobutton.onClick.AddListener(delegate ()
                {
                    if (tipsBean.nomsgs != null)
                    {
                        for (int i = 0; i < tipsBean.nomsgs.Length; i++)
                        {
                            base.SendMsg(tipsBean.nomsgs[i]);
                        }
                    }
                    this.close(true);
                });
                base.GetUI("div/errortitle").GetComponent<Text>().text = tipsBean.title;
                base.GetUI("div/errormsg").GetComponent<Text>().text = tipsBean.message;
                this.open(true);
                break;
        }
        return true;
    }

    /// <summary>
    /// Ignored while an earlier open coroutine is still running.
    /// </summary>
    public override void open(bool turnblockedRaycast = true)
    {
        if (this.coroutine == null)
        {
            this.coroutine = base.StartCoroutine(this._open());
        }
    }

    private IEnumerator _open()
    {
        // Waits until a running close has cleared isopen, so that close's OnComplete cannot hide
        // this dialog after it is shown.
        yield return new WaitWhile(() => this.isopen);
        base.open(true);
        DOTween.To(() => 0f, delegate (float x)
        {
            base.GetComponent<CanvasGroup>().alpha = x;
        }, 1f, 0.2f);
        // isopen waits on this 0.4 s move rather than the 0.2 s fade, so a close requested before
        // the slide ends is ignored.
        Tween tween = base.transform.Find("div").DOBlendableLocalMoveBy(new Vector3(0f, 840f, 0f), 0.4f, false).SetEase<Tweener>(Ease.OutExpo);
        yield return new WaitUntil(() => !tween.IsPlaying());
        this.isopen = true;
        base.StopCoroutine(this._open());
        this.coroutine = null;
    }

    public override void close(bool turnblockedRaycast = true)
    {
        // Returns at once unless fully open, and while a close slide is still playing, so the
        // 840-unit move down starts once per close.
        if (!this.isopen)
        {
            return;
        }
        if (this.closeTween != null && this.closeTween.IsPlaying())
        {
            return;
        }
        DOTween.To(() => 1f, delegate (float x)
        {
            base.GetComponent<CanvasGroup>().alpha = x;
        }, 0f, 0.2f);
        this.closeTween = base.transform.Find("div").DOBlendableLocalMoveBy(new Vector3(0f, -840f, 0f), 0.2f, false).OnComplete(delegate
        {
            this.isopen = false;
            base.close(true);
        });
    }
}
