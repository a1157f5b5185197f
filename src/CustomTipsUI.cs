/*
 * Animates a tip panel in and out; several instances can share messages 15005 (show) and 15006
 * (hide) because each acts only on a TipsBean whose id matches its own id field. isopen turns true
 * when an open slide ends and false only in the close sequence's OnComplete, and the open
 * coroutine waits on it, so a show that arrives while a tip is visible slides in only after the
 * 0.5 s close has finished.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CustomTipsUI : PanelUIBehaviour
{
    private Sequence closeSequence;

    public int id;

    public Text title;

    public Text message;

    public GameObject animctrl;

    private Vector3 initlocalposition;

    private bool isopen;

    private Coroutine coroutine;

    public CustomTipsUI()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            15005,
            15006
        };
        RegisterSelf(this, this.msgids);
    }

    // Use this for initialization
    private void Start()
    {
    }

    public override bool HandleMessage(MessageBase msg)
    {
        ObjectMessage objectMessage = msg as ObjectMessage;
        TipsBean tipsBean = objectMessage.value as TipsBean;
        // Tips meant for another instance are ignored but still reported as handled.
        if (tipsBean.id != this.id)
        {
            return true;
        }
        switch (msg.msgID)
        {
            case 15006:
                this.close(true);
                break;

            case 15005:
                this.close(true);
                if (this.message)
                {
                    this.message.text = tipsBean.message;
                }
                if (this.title)
                {
                    this.title.text = tipsBean.title;
                }
                this.open(true);
                break;
        }
        return true;
    }

    /// <summary>
    /// While a previous open coroutine is still running, further calls do nothing.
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
        yield return new WaitWhile(() => isopen);
        base.open(true);
        // The start value, read once, is 60 units below the rest position and the end is the rest
        // position: a rest y of 0 rises from -60 to 0 in 0.3 s while alpha goes from 0 to 1.
        TweenerCore<Vector3, Vector3, VectorOptions> tween = DOTween.To(() => (animctrl.transform.localPosition - new Vector3(0f, 60f, 0f)), delegate (Vector3 x)
        {
            animctrl.transform.localPosition = x;
        }, this.animctrl.transform.localPosition, 0.3f);
        DOTween.To(() => 0f, delegate (float x)
        {
            animctrl.GetComponent<CanvasGroup>().alpha = x;
        }, 1f,0.3f);
        yield return new WaitUntil(() => !tween.IsPlaying());
        this.isopen = true;
        base.StopCoroutine(this._open());
        this.coroutine = null;
    }

    /// <summary>
    /// Ignored unless fully open or while a close sequence is still playing, so each close applies
    /// its offset once.
    /// </summary>
    public override void close(bool turnblockedRaycast = true)
    {
        if (!this.isopen)
        {
            return;
        }
        if (this.closeSequence != null && this.closeSequence.IsPlaying())
        {
            return;
        }
        this.closeSequence = DOTween.Sequence();
        this.closeSequence
            .Append(DOTween.To(() => this.animctrl.transform.localPosition, delegate (Vector3 x)
        {
            this.animctrl.transform.localPosition = x;
        }, this.animctrl.transform.localPosition + new Vector3(0f, 60f, 0f), 0.5f
        )).Insert(0f, DOTween.To(() => 1f, delegate (float x)
        {
            this.animctrl.GetComponent<CanvasGroup>().alpha = x;
        }, 0f, 0.5f))
               .OnComplete(delegate
               {
                   base.close(true);
                   // Subtracting 60 undoes the upward exit so the next open starts from the same
                   // rest place: y goes from 0 to 60 while closing, then back to 0.
                   this.animctrl.transform.localPosition = (this.animctrl.transform.localPosition - new Vector3(0f, 60f, 0f));
                   this.isopen = false;
               });
    }
}
