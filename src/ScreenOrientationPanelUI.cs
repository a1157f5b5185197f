/*
 * Prompts the user to rotate the device when a scene asks for an orientation other than the
 * current one. MSG_UI_UPDATEORIENTATION carries a SceneBean; if its orientation differs from
 * Screen.orientation, the panel opens with a looping rotation animation and a suffix added to the
 * base tip text. Update closes the panel once the screen matches. close kills the loop, restores
 * the text and resets the image's scale and angle.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ScreenOrientationPanelUI : PanelUIBehaviour
{
    RawImage rawimage;
    ScreenOrientation curOrientation;
    Image image;
    Text text;
    private bool isopen = false;
    private Sequence anim;

    private string tipstr = string.Empty;

    void Awake()
    {
        msgids = new ushort[]
        {
                MessageConst.MSG_UI_UPDATEORIENTATION,
        };
        RegisterSelf(this, msgids);
        image = GetComponent<Image>();
        rawimage = transform.Find("RawImage").GetComponent<RawImage>();
        text = transform.Find("Text").GetComponent<Text>();
        // tipstr keeps the base tip text, so each prompt adds its suffix to that rather than to an
        // earlier suffix.
        tipstr = text.text;
    }

    public override bool HandleMessage(MessageBase msg)
    {

        switch (msg.msgID)
        {
            case MessageConst.MSG_UI_UPDATEORIENTATION:
                // The text is reset before the orientation check, so an old suffix goes away even
                // when no prompt opens.
                text.text = tipstr;
                ObjectMessage objMsg = msg as ObjectMessage;
                curOrientation = (objMsg.value as SceneBean).screenOrientation;
                if (curOrientation == Screen.orientation)
                {
                    return true;
                }

                open();


                Vector3 rotatemount = Vector3.zero;
                string textend = string.Empty;

                // Each case sets the spin for the sequence. Portrait and LandscapeRight also tilt
                // the image to 40 degrees, and LandscapeRight mirrors it vertically. Any other
                // orientation leaves a zero spin and no suffix.
                switch (curOrientation)
                {
                    case ScreenOrientation.LandscapeLeft:
                        rotatemount = new Vector3(0, 0, 90);
                        textend = " 切换横屏";
                        break;
                    case ScreenOrientation.LandscapeRight:
                        rawimage.transform.localEulerAngles = new Vector3(0, 0, 40);
                        rotatemount = new Vector3(0, 0, -90);
                        rawimage.transform.localScale = new Vector3(1, -1, 1);
                        textend = " 切换横屏";
                        break;
                    case ScreenOrientation.Portrait:
                        rawimage.transform.localEulerAngles = new Vector3(0, 0, 40);
                        rotatemount = new Vector3(0, 0, 90);
                        textend = " 切换竖屏";
                        break;
                    default:
                        break;
                }
                // The loop is endless, fading in, rotating for 1.5 s, fading out; close must Kill
                // it or it runs on, as must a prompt asked for while this one is open.
                if (isopen)
                {
                    anim.Kill();
                }
                // One cycle lasts 2.5 s: 0.5 s of fade, 1.5 s of spin and 0.5 s of fade.
                anim = DOTween.Sequence()
                    .Append(rawimage.DOFade(1, 0.5f))
                    .Append(rawimage.transform.DOBlendableLocalRotateBy(rotatemount, 1.5f).SetEase(Ease.InOutExpo))
                    .Append(rawimage.DOFade(0, 0.5f))
                    .SetLoops(-1, LoopType.Restart);

                isopen = true;
                tipstr = text.text;
                text.text += textend;
                break;
        }
        return true;
    }

    private void Update()
    {
        if (isopen == false)
        {
            return;
        }
        // Polled every frame while the prompt is open, so it closes on the first frame the device
        // reaches the requested orientation.
        if (Screen.orientation == curOrientation)
        {
            close();
        }
    }
    public override void close(bool turnblockedRaycast = true)
    {
        // Scale and angle are put back here, whichever case changed them, so the next prompt
        // starts from scale one and 130 degrees.
        isopen = false;
        anim.Kill();
        text.text = tipstr;
        rawimage.transform.localScale = Vector3.one;
        rawimage.transform.localEulerAngles = new Vector3(0, 0, 130);
        base.close(turnblockedRaycast);
    }
}
